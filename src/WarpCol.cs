/*
 * Warps a skater who enters the trigger: to ToWarp's position, or through SeekAndWarp from this
 * trigger's position when ToWarp is unset. Entry sets TimeBufWarp to 4 and is ignored while it is
 * positive, and exit lowers it by 2.
 */
using UnityEngine;

public class WarpCol : MonoBehaviour
{
	/// <summary>ワープ先　指定なしの場合、トリガー範囲内ならスタート地点(最後に接触した場所)にワープ</summary>
	public Transform ToWarp;

	// .... Finでのballamare違和感が消えなかったのでTimeBufを復活させてワープインの直後の再度ワープを防止
	private GameObject currentSkaterGo;
	/// <summary>
	/// Cached for currentSkaterGo; refreshed only when a different object arrives, and kept if the
	/// lookup returns null.
	/// </summary>
	private Skater currentSkater;
	
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag != "Skater") {
			return;
		}

		setTargetSkater(other.gameObject);
		if (currentSkater.TimeBufWarp > 0) {
			return;
		}
		// Set before warping so the trigger entry caused by the warp itself finds the buffer
		// positive and returns.
		currentSkater.TimeBufWarp = 4;

		if (ToWarp == null) {
			currentSkater.SeekAndWarp(transform.position);
		}
		else {
			currentSkater.Warp(ToWarp.position);
		}
	}
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag != "Skater") {
			return;
		}

		setTargetSkater(other.gameObject);
		currentSkater.TimeBufWarp -= 2;
	}

	private void setTargetSkater(GameObject go)
	{
		if (go != currentSkaterGo) {
			currentSkaterGo = go;
			var sk = DB.instance.GetSkater(currentSkaterGo);
			if (sk != null) {
				currentSkater = sk;
			}
		}
	}
}
