/*
 * Sets IsTouched when a "GrindCollider" trigger enters and clears it about one second later. Each
 * new entry restarts that second.
 */
using UnityEngine;

public class NoseTailCol : MonoBehaviour
{
	public bool IsTouched;
	float cnt;
	private void OnTriggerEnter(Collider other)
	{
		if(other.transform.tag == "GrindCollider")
		{
			cnt = 1f;
			IsTouched = true;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if(IsTouched)
		{
			if(cnt > 0)
			{
				cnt -= Time.deltaTime;
			}
			else
			{
				IsTouched = false;
			}
		}
	}
}
