/*
 * Holds a starting and an ending Jib state as a pair of references.
 */
using UnityEngine;

public class UnReAct
{
	public Jib fromStatus;
	public Jib toStatus;
}
