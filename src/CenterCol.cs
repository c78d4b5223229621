/*
 * Any collider entering this trigger calls skater.TouchBalance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CenterCol : MonoBehaviour
{
	[SerializeField] private Skater skater;

	void OnTriggerEnter(Collider other)
	{
		skater.TouchBalance();
	}
}
