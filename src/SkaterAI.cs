/*
 * Drives a computer-controlled skater: it picks a rail or ramp from tagged scene objects, steers
 * toward an approach point through skater.VecPush, and presses and releases the ollie button to
 * jump, grind or get past obstacles. Init caches the Skater, builds the jib list and picks a first
 * target; ToFixedUpdate then runs each physics step and hands off to one approach method chosen by
 * targetType. GetTarget, GetTargetAir and setGrindPosition write shared target fields (targetJib,
 * jibFor, randPosHoriz, grindEndPos, targetLipPos), which the approach methods read. Init must run
 * first: until it fills jibs, ToFixedUpdate returns at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkaterAI : MonoBehaviour
{

	public Skater skater;
	public BotInfo botInfo;

	/// <summary>
	/// Cached position and horizontal heading (y zeroed, not renormalized), refreshed in Init and
	/// at the start of each unpaused, non-empty ToFixedUpdate; toInitPos also overwrites traPos.
	/// </summary>
	Vector3 traPos, traFor;
	/// <summary>
	/// Candidate targets built by setJibs; entries whose name starts with "col" are treated as
	/// rails and all others as ramps.
	/// </summary>
	List<Transform> jibs = new List<Transform>();
	/// <summary>
	/// Last chosen jib; GetTargetAir skips it, and GetTarget raises flgResetApproach when it picks
	/// the same rail again.
	/// </summary>
	Transform targetJib;
	Vector3 targetJibPosition;

	string nameIsRail;
	public string targetType;
	string preType;

	/// <summary>
	/// Zero vector used as the "no point set" marker for randPosHoriz, grindEndPos and
	/// targetLipPos.
	/// </summary>
	Vector3 noPos = new Vector3(0, 0, 0);
	Vector3 targetPos;
	Vector3 targetVec, targetLipPos;

	Vector3 tempToPos, tempToVec;
	/// <summary>
	/// randPosHoriz is the ground-level (y = 0) point the bot steers to before a rail; grindEndPos
	/// is the point near the rail's far end where the grind is released.
	/// </summary>
	Vector3 randPosHoriz, grindEndPos;
	Vector3 jibFor;
	/// <summary>
	/// Starting position; the stuck counter ignores slowness while within 1 unit of it.
	/// </summary>
	Vector3 initPos;

	/// <summary>
	/// traPos must be set before setJibs and GetTarget, because target scoring measures everything
	/// from it.
	/// </summary>
	public void Init()
	{
		skater = GetComponent<Skater>();
		traPos = skater.Tra.position;
		traFor = new Vector3(skater.Tra.forward.x, 0, skater.Tra.forward.z);
		setJibs();
		GetTarget();

		// Callback handed to the Skater: if the bot is more than 2 units from the approach point
		// raised to rail height, or is heading for a ramp, it either ollies or retargets.
		skater.ActRanding = () => {
			if (Vector3.Distance(traPos, new Vector3(randPosHoriz.x, targetRh, randPosHoriz.z)) > 2 || targetType == "AIR")
			{
				// A roll angle of 60–120 or 240–300 degrees (for example 90) means the board is on
				// its side, so it ollies off instead of retargeting.
				if (skater.Tra.eulerAngles.z > 60 && skater.Tra.eulerAngles.z < 120 || skater.Tra.eulerAngles.z > 240 && skater.Tra.eulerAngles.z < 300)
				{
					skater.OllieBtnDown();
					// The button is released 0.3 s later by ollieWall, which sets the length of
					// the charge.
					Invoke("ollieWall", 0.3f);
				}
				else
				{
					GetTarget();
				}
			}
		};

		initPos = traPos;
	}

	public void SetAvatar(string wear)
	{
		// Two exact wear strings map to preset persons 5 and 6; any other string is turned into a
		// texture set through DB.
		if (wear == "0,2,1,1,2,0,0,2,2,1,0,0,4,0,0,0,0")
		{
			skater.skedi.ChangePersons(5, "keep");
		}
		else if (wear == "1,4,1,1,1,0,0,2,2,1,0,0,4,0,0,0,0")
		{
			skater.skedi.ChangePersons(6, "keep");
		}
		else
		{
			skater.skedi.SetAllTex(DB.instance.GetHashByStrWear(wear));
		}
		

		
		// Receiver set-up and the forced IDLE state follow the appearance change.
		skater.SetReceiver();
		skater.skst.ToState(SkaterState.State.IDLE, true);
	}

	public void SetAvatarRandom()
	{
		
		

		// Bands: 10% each for persons 2, 3, 4, 5 and 6, then 25% for person 0 and 25% for person
		// 1.
		float rand = UnityEngine.Random.value;

		if (rand < 0.1f)
		{
			
			skater.skedi.ChangePersons(2, "keep");

			// Random.value can be exactly 1, so 4.999 keeps the floor within 0–4 (1.0 × 4.999 →
			// 4).
			skater.skedi.ChangeColorPersons(Mathf.FloorToInt(UnityEngine.Random.value * 4.999f));
		}

		else if (rand >= 0.1f && rand < 0.2f)
		{
			
			skater.skedi.ChangePersons(3, "keep");

			skater.skedi.ChangeColorPersons(Mathf.FloorToInt(UnityEngine.Random.value * 4.999f));
		}

		else if (rand >= 0.2f && rand < 0.3f)
		{
			
			skater.skedi.ChangePersons(4, "keep");

			skater.skedi.ChangeColorPersons(Mathf.FloorToInt(UnityEngine.Random.value * 4.999f));
		}

		else if (rand >= 0.3f && rand < 0.4f)
		{
			skater.skedi.ChangePersons(5, "keep");
		}

		else if (rand >= 0.4f && rand < 0.5f)
		{
			skater.skedi.ChangePersons(6, "keep");
		}

		// 通常プレイヤー
		else if (rand >= 0.5f && rand < 0.75f)
		{
		
			skater.skedi.ChangePersons(0, "keep");
			if (UnityEngine.Random.value > 0.8f)
			{
				// Only about 20% of these skaters get a recoloured person, with an index from 1 to
				// 9.
				skater.skedi.ChangeColorPersons(Mathf.FloorToInt(UnityEngine.Random.value * 8.999f) + 1);
			}

			skater.skedi.ChangeHeads(Mathf.FloorToInt(UnityEngine.Random.value * 9.999f));
			skater.skedi.ChangeColorHeads(Mathf.FloorToInt(UnityEngine.Random.value * 9.999f));
			skater.skedi.ChangeTops(Mathf.FloorToInt(UnityEngine.Random.value * 9.999f));
			skater.skedi.ChangeColorTops(Mathf.FloorToInt(UnityEngine.Random.value * 9.999f));
			// Heads, tops and their colours take 0–9; pants take 0–3.
			skater.skedi.ChangePants(Mathf.FloorToInt(UnityEngine.Random.value * 3.999f));
		}
		// おじさん
		else if (rand >= 0.75f)
		{
			
			skater.skedi.ChangePersons(1, "keep");
			if (UnityEngine.Random.value > 0.8f)
			{
				skater.skedi.ChangeColorPersons(Mathf.FloorToInt(UnityEngine.Random.value * 8.999f) + 1);
			}
			skater.skedi.ChangeHeads(Mathf.FloorToInt(UnityEngine.Random.value * 9.999f));
			skater.skedi.ChangeColorHeads(Mathf.FloorToInt(UnityEngine.Random.value * 9.999f));
			skater.skedi.ChangeTops(Mathf.FloorToInt(UnityEngine.Random.value * 9.999f));
			skater.skedi.ChangeColorTops(Mathf.FloorToInt(UnityEngine.Random.value * 9.999f));
			skater.skedi.ChangePants(Mathf.FloorToInt(UnityEngine.Random.value * 3.999f));
		}
		
		// The body is finalised only after every part has been chosen.
		skater.skedi.DesideBody();
		skater.SetReceiver();
		skater.skst.ToState(SkaterState.State.IDLE, true);
	}


	/// <summary>
	/// Teleports to a random position from DB and stops all motion; traPos is updated as well, so
	/// later code in the same step uses the new spot.
	/// </summary>
	void toInitPos()
	{
		traPos = DB.instance.GetRandomPosition();
		skater.Tra.position = traPos;
		skater.Rigi.velocity = Vector3.zero;
	}

	bool onPause;

	/// <summary>
	/// While paused, ToFixedUpdate skips all steering; if isVeloStop is set, it also zeroes
	/// horizontal velocity on each step but keeps the vertical part, so gravity still acts.
	/// </summary>
	public void ToPause(bool isVeloStop = true)
	{
		onPause = true;

		skater.skst.ToState(SkaterState.State.IDLE, true);
		skater.Rigi.angularVelocity = Vector3.zero;
		skater.VecPush = Vector2.zero;

		onVelStop = isVeloStop;
		if (isVeloStop)
		{
			skater.Rigi.velocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Resuming does not continue from the paused spot; the skater is moved to a fresh random
	/// position.
	/// </summary>
	public void EndPause()
	{
		onPause = false;
		onVelStop = false;

		toInitPos();
	}

	public void ToState(SkaterState.State state)
	{
		skater.skst.ToState(state, false);
	}




	void ollieWall()
	{
		skater.OllieBtnUp();
	}

	/// <summary>
	/// Merges Jib-tagged and JibChild-tagged objects and filters them by the three characters at
	/// index 4 of each name, so every name must be at least 7 characters long.
	/// </summary>
	void setJibs()
	{
		GameObject[] tmpJibs = GameObject.FindGameObjectsWithTag("Jib");
		GameObject[] tmpJibs2 = GameObject.FindGameObjectsWithTag("JibChild");

		GameObject[] allGameObjects = new GameObject[tmpJibs.Length + tmpJibs2.Length];
		tmpJibs.CopyTo(allGameObjects, 0);
		tmpJibs2.CopyTo(allGameObjects, tmpJibs.Length);
		jibs = new List<Transform>();

		string refName = string.Empty;
		for (int i = 0; i < allGameObjects.Length; i++)
		{
			// Codes 025–029 and 035–040 add one "col" child, codes 020–024 add "col" and "col
			// (1)", codes 005, 008, 009, 010 and 017 add the object itself, and every other code
			// is dropped.
			refName = allGameObjects[i].name.Substring(4, 3);

			if (refName == "025" || refName == "026" || refName == "027" || refName == "028" || refName == "029" ||
				refName == "035" || refName == "036" || refName == "037" || refName == "038" || refName == "039" || refName == "040")
			{

				// Rail groups are kept only when both the object and its parent have an x rotation
				// of exactly 0, so tilted rails are excluded.
				if (allGameObjects[i].transform.parent.eulerAngles.x == 0)
				{
					if (allGameObjects[i].transform.eulerAngles.x == 0)
					{
						jibs.Add(allGameObjects[i].transform.Find("col").transform);
					}
				}
			}
			else if (refName == "042" || refName == "043")
			{
				continue;
			}

			else if (refName == "044")
			{
				continue;
			}

			else if (refName == "020" || refName == "021" || refName == "022" || refName == "023" || refName == "024")
			{

				if (allGameObjects[i].transform.parent.eulerAngles.x == 0)
				{
					if (allGameObjects[i].transform.eulerAngles.x == 0)
					{
						jibs.Add(allGameObjects[i].transform.Find("col").transform);
						jibs.Add(allGameObjects[i].transform.Find("col (1)").transform);
					}
				}
			}

			else if (refName == "019" || refName == "030" || refName == "031" || refName == "032" || refName == "033" || refName == "034"
				|| refName == "056" || refName == "057" || refName == "059")
			{
				continue;
			}
			else if (refName == "005" || refName == "008" || refName == "009" || refName == "010" || refName == "017")
			{
				jibs.Add(allGameObjects[i].transform);
			}
		}
	}


	/// <summary>
	/// Searches for a rail to chain into while airborne; it is called at a grind's end and at a
	/// ramp launch.
	/// </summary>
	public void GetTargetAir()
	{
		if (jibs.Count == 0)
		{
			targetType = "NOJIB";
			return;
		}
		// A velocity within about 26 degrees of straight up (normalized y > 0.9) keeps the current
		// target untouched.
		if (skater.Rigi.velocity.normalized.y > 0.9f)
		{
			return;
		}

		Transform jib = null;
		randPosHoriz = noPos;
		grindEndPos = noPos;
		targetLipPos = noPos;
		// Targets are cleared before the search, so when no rail qualifies, targetType stays empty
		// and no approach method runs.
		targetType = string.Empty;
	

		for (int i = 0; i < jibs.Count; i++)
		{
			if (jibs[i] == targetJib)
			{
				continue;
			}
			if (jibs[i].name.Substring(0, 3) == "col")
			{
				railLenHalf = jibs[i].localScale.z / 2;

				// Points jibFor away from the skater, so position − jibFor × railLenHalf is the
				// rail's near end.
				if (Vector3.Distance(traPos, jibs[i].position + jibs[i].forward) > Vector3.Distance(traPos, jibs[i].position - jibs[i].forward))
				{
					jibFor = jibs[i].forward;
				}
				else
				{
					jibFor = -jibs[i].forward;
				}
				var toStartVec = jibs[i].position - (jibFor * railLenHalf) - traPos;
				toStartVec = new Vector3(toStartVec.x, 0, toStartVec.z);

				float sokutai;
				sokutai = jibs[i].position.y - traPos.y;
				// Rails more than 2.5 units above or below the skater are out of reach.
				if (sokutai > 2.5f || sokutai < -2.5f)
				{
					continue;
				}

				// つま先走り幅考慮
				if (toStartVec.magnitude < skater.GetHorizVelocity().magnitude * 1.8f - sokutai * 2)
				{
					float angle = Vector3.Angle(traFor, toStartVec);
					float angleIsFront = Vector3.Angle(jibFor, toStartVec);
					// The first rail in list order within 20° of the heading and 15° of the rail
					// axis wins; it is not the nearest one. Breaking here keeps jibFor and
					// railLenHalf set for that rail.
					if (angle < 20 && angleIsFront < 15)
					{
						jib = jibs[i];
						break;
					}
				}
			}
		}


		if (jib == null)
		{
			return;
		}

		targetJib = jib;
		targetJibPosition = targetJib.position;

		targetRh = targetJibPosition.y;

		targetType = "GRIND";
		// The airborne variant places the approach point using the current speed.
		setGrindPosition(true);

		if (activeCubeDebug)
		{
			cubeWhite.position = randPosHoriz;
		}
	}

	/// <summary>
	/// Scores every jib from the current position, then picks one that is well aligned and not too
	/// close, and sets up either a rail or a ramp target.
	/// </summary>
	void GetTarget()
	{
		
		

		if (jibs.Count == 0)
		{
			targetType = "NOJIB";
			return;
		}

		List<Dictionary<string, float>> dicts = new List<Dictionary<string, float>>();
		for (int i = 0; i < jibs.Count; i++)
		{
			Vector3 toStartVec;


			if (jibs[i].name.Substring(0, 3) == "col")
			{
				// Rails more than 1.7 units above the skater, and ramps more than 1.0 unit above,
				// are skipped.
				if (jibs[i].position.y > traPos.y + 1.7f)
				{
					continue;
				}


				railLenHalf = jibs[i].localScale.z / 2;

				if (Vector3.Distance(traPos, jibs[i].position + jibs[i].forward) > Vector3.Distance(traPos, jibs[i].position - jibs[i].forward))
				{
					jibFor = jibs[i].forward;
				}
				else
				{
					jibFor = -jibs[i].forward;
				}

				toStartVec = jibs[i].position - (jibFor * railLenHalf) - traPos;
			}
			else
			{
				if (jibs[i].position.y > traPos.y + 1.0f)
				{
					continue;
				}

				jibFor = jibs[i].forward;
				toStartVec = jibs[i].position - traPos;
			}

			float angle = Vector3.Angle(traFor, toStartVec);
			float angleIsFront = Vector3.Angle(jibFor, toStartVec);

			// Below speed 1 the heading means little, so angle is set equal to angleIsFront, which
			// makes the score 0 for every jib.
			if (skater.Rigi.velocity.magnitude < 1) {
                angle = angleIsFront;
            }

			
			// 角度：ジブ向きとスケーターの
			float hakisa = angle - angleIsFront;

			dicts.Add(new Dictionary<string, float>(){
				{"index", i},
				{"angle", hakisa},
				{"distance", toStartVec.magnitude},
				{"angleIsFront", angleIsFront}
			});
		}

		if (dicts.Count == 0)
		{
			targetType = "NOJIB";
			return;
		}

		// Sorted by alignment, candidates are taken until at least 11 have been kept and the
		// farthest kept is at least 10 away, then re-sorted by distance.
		dicts = dicts.OrderBy(h => Mathf.Abs(h["angle"])).ToList();
		List<Dictionary<string, float>> dicts2 = new List<Dictionary<string, float>>();
		float distSum = 0;

		for (int i = 0; i < dicts.Count; i++)
		{
			dicts2.Add(dicts[i]);
			if (dicts[i]["distance"] > distSum)
			{
				distSum = dicts[i]["distance"];
			}

			if (i >= 10 && distSum >= 10)
			{
				break;
			}
		}
		dicts2 = dicts2.OrderBy(h => h["distance"]).ToList();


		// 一番近い物があるか走査
		Transform jib = jibs[0];
		// Picks the nearest candidate more than 5 units away with angleIsFront under 80°; the i ==
		// Count − 1 clause falls back to the farthest candidate, so jibs[0] is only a placeholder.
		for (int i = 0; i < dicts2.Count; i++)
		{
			if ((dicts2[i]["distance"] > 5.0f && dicts2[i]["angleIsFront"] < 80) || i == dicts2.Count - 1)
			{
				jib = jibs[(int)dicts2[i]["index"]];
				break;
			}
		}
		// Reset to the raw forward; rails flip it below to point away from the skater, while ramps
		// keep it as is.
		jibFor = jib.forward;

		string tagName = jib.name.Substring(0, 3);

		if (activeCubeDebug)
		{
			cubeOrange.position = jib.position;
		}

		if (tagName == "col")
		{
			// Choosing the same rail again triggers the realignment branch in updateRailApproach.
			if (jib == targetJib)
			{
				flgResetApproach = true;
			}

			targetJib = jib;
			targetJibPosition = targetJib.position;


			targetRh = targetJibPosition.y;

			// ジブの方向
			if (Vector3.Distance(traPos, targetJibPosition + targetJib.forward) < Vector3.Distance(traPos, targetJibPosition - targetJib.forward))
			{
				jibFor = -targetJib.forward;
			}


			railLenHalf = targetJib.localScale.z / 2;

			targetType = "GRIND";
			setGrindPosition();

			// 目標角度
			tempToVec = randPosHoriz - traPos;
			angle = Vector3.Angle(traFor, tempToVec);
		}
		else
		{
			targetJib = jib;

			// Wide ramps (x scale above 2) are aimed off-centre to the right by 0.2 × width; a
			// scale of 4 gives 0.8 units.
			if (targetJib.localScale.x > 2)
			{
				targetJibPosition = targetJib.position + (targetJib.right * 0.2f * targetJib.localScale.x);
			}
			else
			{
				targetJibPosition = targetJib.position;
			}
			targetType = "AIR";
			randPosHoriz = noPos;
			grindEndPos = noPos;

			string refName = jib.name.Substring(4, 3);
			float lipHeight = 1.5f;
			// jfo and lipHeight depend on the name code; the lip is position + jibFor × jfo × z
			// scale + up × lipHeight × y scale, which with the defaults and unit scale is 2 along
			// jibFor and 1.5 up.
			jfo = 2;

			if (refName == "012" || refName == "013" || refName == "014")
			{
				lipHeight = 2.5f;
				jfo = 0.5f;
			}
			else if (refName == "008")
			{
				lipHeight = 1.5f; // scaleYが1~3.5なので、xyzが全部増えるっぽい
				jfo = 1.5f;
			}
			else if (refName == "009" || refName == "010" || refName == "011")
			{
				lipHeight = 2f;
				jfo = 1.5f;
			}

			// The turning radius grows with width: an x scale of 3 gives 7.
			radius = 5.0f + (jib.localScale.x - 1);

			targetLipPos = targetJibPosition + (jibFor * jfo * targetJib.localScale.z) + (Vector3.up * lipHeight * targetJib.localScale.y);
		}
	}

	/// <summary>
	/// Computes the approach and release points from targetJibPosition, jibFor and railLenHalf, all
	/// of which the caller must set first.
	/// </summary>
	void setGrindPosition(bool onAir = false)
	{
		if (onAir)
		{
			// In the air, the point is pulled back from the rail centre by distance − speed × 1.7;
			// at distance 8 and speed 4 that is 1.2 behind the centre, and a faster skater gets a
			// point past the centre.
			float verticalVec = skater.Rigi.velocity.magnitude * 1.7f;
			float distance;
			distance = Vector3.Distance(traPos, targetJibPosition);


			float horGainedZ = distance - verticalVec;
			randPosHoriz = new Vector3(targetJibPosition.x, 0, targetJibPosition.z) - (jibFor * horGainedZ);
		}
		else
		{
			// On the ground it sits 0.5 inside the near end; with railLenHalf 2 that is 1.5 before
			// the centre.
			randPosHoriz = new Vector3(targetJibPosition.x, 0, targetJibPosition.z) - (jibFor * railLenHalf) + (jibFor * 0.5f);
		}

		// The release point sits 0.5 inside the far end, so the ollie starts just before the rail
		// runs out.
		grindEndPos = targetJibPosition + (jibFor * railLenHalf) - (jibFor * 0.5f);
		if (activeCubeDebug)
		{
			cubeBlue.position = grindEndPos;
		}
	}







	/// <summary>
	/// cntStopping counts slow physics steps up to 120, at which point the skater is teleported;
	/// cntCrouch counts consecutive crouching steps, and at 300 the ollie is forced.
	/// </summary>
	int cntStopping = 0; // 止まったまま
	int cntCrouch = 0;   // 続けて溜めて居る
	bool flgResetApproach = false;

	public bool activeCubeDebug;
	public Transform cubeRed, cubeWhite, cubeBlue, cubeOrange;
	/// <summary>
	/// Order matters: pause, ollie steering, stuck reset, grind, crouch timeout, obstacle handling,
	/// lip timing, and only then the approach dispatch.
	/// </summary>
	public void ToFixedUpdate()
	{
		if (jibs.Count == 0)
		{
			return;
		}
		if (onPause)
		{
			if (onVelStop)
			{
				if (skater.Rigi.velocity.magnitude > 0)
				{
					skater.Rigi.velocity = new Vector3(0, skater.Rigi.velocity.y, 0);
				}
			}
			return;
		}

		traPos = skater.Tra.position;
		traFor = new Vector3(skater.Tra.forward.x, 0, skater.Tra.forward.z);

		if (skater.skst.state == SkaterState.State.OLLIE)
		{
			// Mid-ollie, only sideways nudges toward the approach point are allowed; a
			// cross-product y of ±0.1 (about 5.7°) is a dead zone where VecPush is left unchanged.
			if (randPosHoriz != noPos)
			{
				toRandVec = randPosHoriz - new Vector3(traPos.x, 0, traPos.z);
				gtrv = new Vector3(toRandVec.x, 0, toRandVec.z);

				randAxis = Vector3.Cross(skater.GetHorizVelocity().normalized, gtrv.normalized);
				if (randAxis.y > 0.1f)
				{
					skater.VecPush = new Vector2(1, 0f);
				}
				else if (randAxis.y < -0.1f)
				{
					skater.VecPush = new Vector2(-1, 0f);
				}
			}
			else
			{
				skater.VecPush = Vector2.zero;
			}
			return;
		}

		// スタック
		if (cntStopping == 120)
		{
			toInitPos();
			cntStopping = 0;
			if (skater.skst.state == SkaterState.State.CROUCH)
			{
				skater.OllieBtnUp();
			}

			flgResetApproach = false;
			skater.Tra.LookAt(Vector3.zero);
			skater.yy = skater.Tra.eulerAngles.y;
			GetTarget();
		}

		// Only speeds under 2 count, and only once the skater is more than 1 unit from initPos.
		if (skater.Rigi.velocity.magnitude < 2 && Vector3.Distance(traPos, initPos) > 1)
		{
			if (cntStopping < 120)
			{
				cntStopping++;
			}

			// 微速前進
			if (skater.Rigi.velocity.magnitude < 0.5f)
			{
				// 慣性で
				if (skater.skst.state == SkaterState.State.CROUCH)
				{
					// A nearly stopped crouch backs up 0.5, gets a backward speed of 4 and
					// releases with a 0.8 charge.
					cntStopping = 0;
					skater.Tra.position -= skater.Tra.forward * 0.5f;
					skater.Rigi.velocity = skater.Tra.forward * -4;
					skater.TimeOllieBtn = 0.8f;
					skater.OllieBtnUp();
				}
				// 起動組
				else if (skater.skst.state == SkaterState.State.PUSH || skater.skst.state == SkaterState.State.RANDING)
				{
					skater.OllieBtnDown();
				}
			}
		}
		else
		{
			cntStopping = 0;
		}

		if (skater.grind.grindType != SkaterGrind.GrindType.NONE)
		{
			skater.VecPush = Vector2.zero;

			// 脇見や前後への身体能力が無い
			if (skater.TimeOllieBtn <= 0.6f)
			{
				skater.OllieBtnDown();
			}

			// Within 1 unit of the rail end the grind is released and an airborne follow-up rail
			// is searched for.
			if (Vector3.Distance(grindEndPos, traPos) < 1.0)
			{
				skater.OllieBtnUp();
				GetTargetAir();
			}
			return;
		}

		if (skater.skst.state == SkaterState.State.GRIND)
		{
			skater.VecPush = Vector2.zero;
			return;
		}

		if (skater.skst.state == SkaterState.State.CROUCH)
		{
			cntCrouch++;
		}
		// The counter resets on leaving CROUCH; the == 300 test fires once per crouch even though
		// counting goes on.
		if (cntCrouch > 0 && skater.skst.state != SkaterState.State.CROUCH)
		{
			cntCrouch = 0;
		}
		if (cntCrouch == 300)
		{
			skater.OllieBtnUp();
		}



		if (targetType == "DANSA")
		{
			// 跳べずに帰ってきちゃいましたってトコ
			if (Physics.SphereCast(traPos + Vector3.up, 0.9f, traFor, out hitDansa, 4.0f))
			{
				skater.TimeOllieBtn = 1f;
				skater.OllieBtnUp();
				targetType = preType;
			}

			if (skater.skst.state != SkaterState.State.CROUCH)
			{
				skater.OllieBtnDown();
			}
			return;
		}

		if (targetType == "WALL")
		{
			// 本来踏むべきジブ以外に囲まれていないか
			var cast = Physics.SphereCast(traPos + Vector3.up, 0.9f, traFor + (skater.Tra.right * 0.5f), out hitR, 20.0f);
			var cast2 = Physics.SphereCast(traPos + Vector3.up, 0.9f, traFor - (skater.Tra.right * 0.5f), out hitL, 20.0f);

			if (cast)
			{
				if (hitR.transform == targetJib || (hitR.transform.tag != "Jib" && hitR.transform.tag != "JibChild"))
				{
					cast = false;
				}
			}
			if (cast2)
			{
				if (hitL.transform == targetJib || (hitL.transform.tag != "Jib" && hitL.transform.tag != "JibChild"))
				{
					cast2 = false;
				}
			}

			if (cast && cast2)
			{
				// VecPush x = 1 is the value the approach methods use for a target on the right
				// (positive cross-product y); with both sides blocked, the bot turns toward the
				// farther hit.
				if (hitR.distance > hitL.distance)
				{
					skater.VecPush = new Vector2(1, -0.3f);
				}
				else
				{
					skater.VecPush = new Vector2(-1, -0.3f);
				}
			}
			else if (cast)
			{
				skater.VecPush = new Vector2(-1, -0.3f);
			}
			else if (cast2)
			{
				skater.VecPush = new Vector2(1, -0.3f);
			}
			else if (Physics.SphereCast(traPos + Vector3.up, 0.9f, traFor, out hitC, 10f))
			{
				skater.VecPush = new Vector2(1, -0.3f);
			}
			else
			{
				GetTarget();
			}
		}
		else if (skater.Rigi.velocity.magnitude > 0.1f)
		{
			dirRay = traFor;
			// During a hard turn the probe is biased toward the turn, at (3 × forward ± right) /
			// 4.
			if (skater.VecPush == new Vector2(1, -0.3f))
			{
				dirRay = ((traFor * 3) + skater.Tra.right) / 4;
			}
			else if (skater.VecPush == new Vector2(-1, -0.3f))
			{
				dirRay = ((traFor * 3) - skater.Tra.right) / 4;
			}

			Debug.DrawRay(traPos + Vector3.up, dirRay * 7, Color.red);
			// Probes 7 units ahead; hits within 3 of the target, on the target itself or on its
			// parent do not count as obstacles.
			isHitSearch = Physics.SphereCast(traPos + Vector3.up, 0.9f, dirRay, out hitSearch, 7.0f);
			if (isHitSearch && Vector3.Distance(hitSearch.transform.position, targetJibPosition) < 3)
			{
				isHitSearch = false;
			}
			if (isHitSearch && targetJib != null && hitSearch.transform == targetJib.parent)
			{
				isHitSearch = false;
			}

			if (isHitSearch && hitSearch.transform != targetJib)
			{
				if (hitSearch.transform.tag == "Jib" || hitSearch.transform.tag == "JibChild" || hitSearch.transform.parent != null && (hitSearch.transform.parent.tag == "Jib" || hitSearch.transform.parent.tag == "JibChild"))
				{
					preType = targetType;

					// 傾斜初期、走っていないとのことを考慮して中間から。
					rayOver = Physics.Raycast(traPos + (Vector3.up * 0.3f), dirRay, out hitOver, 15.0f);
					rayMiddle = Physics.Raycast(traPos + (Vector3.up * 0.4f), dirRay, out hitMiddle, 15.0f);
					rayUnder = Physics.Raycast(traPos + (Vector3.up * 0.5f), dirRay, out hitUnder, 15.0f);

					// If the 0.5-high ray misses and the board is level (forward y within ±0.1),
					// the object is treated as a wall.
					if (!rayUnder)
					{
						// スケボーが直角ならそのままで平気。
						// 傾いていれば、ぶつかりそう。
						if (skater.Tra.forward.y < 0.1f)
						{
							if (skater.Tra.forward.y > -0.1f)
							{
								targetType = "WALL";
							}
						}
					}
					else if (hitOver.distance == hitMiddle.distance || hitMiddle.distance == hitUnder.distance)
					{
						bool CastAtama = Physics.SphereCast(traPos + Vector3.up * 2, 1, dirRay, out hitHigh, 15f);
						if (CastAtama)
						{
							targetType = "WALL";
						}
						else
						{
							targetType = "DANSA";
							skater.VecPush = Vector2.zero;
							if (skater.skst.state != SkaterState.State.CROUCH)
							{
								skater.OllieBtnDown();
							}
						}
					}
				}
			}

		}

		// Within speed / 1.5 of the lip (4 units at speed 6), steering stops and the crouch
		// begins.
		if (Vector3.Distance(targetLipPos, traPos) < (skater.Rigi.velocity.magnitude / 1.5f))
		{
			if (skater.VecPush != Vector2.zero)
			{
				skater.VecPush = Vector2.zero;
				if (skater.skst.state != SkaterState.State.CROUCH)
				{
					skater.OllieBtnDown();
				}
			}

			// Within 1 unit while crouching, it ollies with full charge, half the time with extra
			// VecOllie (1.8, 0); ramp targets then look for an airborne rail.
			if (Vector3.Distance(targetLipPos, traPos) < 1 && skater.skst.state == SkaterState.State.CROUCH)
			{
				skater.TimeOllieBtn = 1f;
				if (UnityEngine.Random.value > 0.5f)
				{
					skater.VecOllie = new Vector2(1.8f, 0);
				}
				skater.OllieBtnUp();
				if (targetType == "AIR")
				{
					GetTargetAir();
				}
				return;
			}
		}

		// WALL, DANSA and an empty targetType run no approach method.
		if (targetType == "GRIND")
		{
			updateRailApproach();
		}
		else if (targetType == "AIR")
		{
			updateRampApproach();
		}
		else if (targetType == "NOJIB")
		{
			updateNojibApproach();
		}
	}

	void updateNojibApproach()
	{

		// Without jibs, the bot steers toward the world origin with a ±1° dead zone.
		tempToVec = Vector3.zero - traPos;

		axis = Vector3.Cross(traFor, tempToVec);
		angle = Vector3.Angle(traFor, tempToVec) * ((axis.y < 0) ? -1 : 1);

		if (angle < -1)
		{
			skater.VecPush = new Vector2(-1, -0.3f);
		}
		else if (angle > 1)
		{
			skater.VecPush = new Vector2(1, -0.3f);
		}
		else
		{
			skater.VecPush = new Vector2(0, 1);
		}
	}

	// ランプへの進入
	void updateRampApproach()
	{
		// Bottom is the lip side of the ramp and top is the opposite side; above speed 1, a
		// heading more than 10° off the ramp axis collapses bottom onto top.
		Vector3 targetBottomPosition = targetJibPosition + (jibFor * jfo * targetJib.localScale.z);
		Vector3 targetTopPosition = targetJibPosition - (jibFor * jfo * targetJib.localScale.z);
		Vector3 traPosNoY = new Vector3(traPos.x, targetJibPosition.y, traPos.z);
		var straightToJibForAngle = Vector3.Angle(traFor, jibFor);
		if (Mathf.Abs(straightToJibForAngle) > 10)
		{
			if (skater.Rigi.velocity.magnitude > 1)
			{
				targetBottomPosition = targetTopPosition;
			}
		}

		Vector3 cross;
		cross = Vector3.Cross(jibFor, traPosNoY - targetBottomPosition);
		radJibfToAi = Vector3.Angle(jibFor, traPosNoY - targetBottomPosition) * ((cross.y < 0) ? -1 : 1);
		cosJibfToAi = Mathf.Cos(radJibfToAi * Mathf.Deg2Rad);

		// A positive cosine means the skater is on the jibFor side of the bottom point, so it
		// first circles to a point 2 × radius beside the top; otherwise it aims at the lip, or at
		// the top when collapsed.
		if (cosJibfToAi > 0)
		{
			if (radJibfToAi > 0)
			{
				targetPos = targetTopPosition + (targetJib.right * radius * 2);
			}
			else
			{
				targetPos = targetTopPosition - (targetJib.right * radius * 2);
			}
		}
		else
		{
			if (targetBottomPosition == targetTopPosition)
			{
				targetPos = new Vector3(targetTopPosition.x, 0, targetTopPosition.z);
			}
			else
			{
				targetPos = new Vector3(targetLipPos.x, 0, targetLipPos.z);
			}
		}

		// Rotates the offset into the jib's yaw frame; Atan2 gives a bearing, which is folded to
		// 180 − |bearing|, so +30 and −30 both give 150.
		targetVec = traPos - targetPos;
		Vector3 converter = targetJib.rotation.eulerAngles;
		Vector3 afterConverter = Quaternion.Euler(0, -converter.y, 0) * targetVec;
		targetVec = afterConverter;


		radian = Mathf.Atan2(targetVec.x, targetVec.z) * Mathf.Rad2Deg;

		if (radian > 0)
		{
			degree = 180 - radian;
		}
		else
		{
			degree = 180 + radian;
		}
		// The negated tangent sets a local-z offset from targetPos: at 150° it is 0.577, which
		// with radius 5 gives about 2.89, and the result is rotated back to world space.
		tan = -Mathf.Tan(degree * Mathf.Deg2Rad);

		tempToPos = new Vector3(targetPos.x, traPos.y, (tan * radius) + targetPos.z);

		Vector3 reconstitution = tempToPos - targetPos;
		Vector3 anaconverter = Quaternion.Euler(0, converter.y, 0) * reconstitution;
		tempToPos = anaconverter + targetPos;

		if (activeCubeDebug)
		{
			cubeWhite.position = tempToPos;
			cubeOrange.position = targetPos;
			cubeRed.position = targetLipPos;
		}

		// Steers toward that point with a ±1° dead zone.
		tempToVec = tempToPos - traPos;
		axis = Vector3.Cross(traFor, tempToVec);
		angle = Vector3.Angle(traFor, tempToVec) * ((axis.y < 0) ? -1 : 1);

		if (angle < -1)
		{
			skater.VecPush = new Vector2(-1, -0.3f);
		}
		else if (angle > 1)
		{
			skater.VecPush = new Vector2(1, -0.3f);
		}
		else
		{
			skater.VecPush = new Vector2(0, 1);
		}
	}

	// レールへの進入
	void updateRailApproach()
	{

		// Going downhill (forward y < −0.1) while crouching releases the ollie and skips steering
		// for this step.
		if (skater.Tra.forward.y < -0.1f && skater.skst.state == SkaterState.State.CROUCH)
		{
			skater.OllieBtnUp();
			return;
		}

		tempToVec = randPosHoriz - new Vector3(traPos.x, 0, traPos.z);

		axis = Vector3.Cross(traFor, tempToVec);
		angle = Vector3.Angle(traFor, tempToVec) * ((axis.y < 0) ? -1 : 1);

		float countMinDis = Vector3.Distance(traPos, targetLipPos);

		Vector3 cross = Vector3.Cross(jibFor, tempToVec);
		float jibToSkate = Vector3.Angle(jibFor, tempToVec) * ((cross.y < 0) ? -1 : 1);

		// Within 5 of the lip and more than 30° off the rail axis, the approach point slides along
		// the rail by speed × Δt × 2 each step.
		if (countMinDis < 5)
		{
			// 傾斜により依存
			if (jibToSkate > 30 || jibToSkate < -30)
			{
				randPosHoriz += jibFor * skater.Rigi.velocity.magnitude * Time.deltaTime * 2;
			}
		}

		// 基準のスピード考慮
		targetLipPos = randPosHoriz - traFor * skater.Rigi.velocity.magnitude * Time.deltaTime * 65 * (0.5f + 0.5f * (oh - (targetRh - skater.Tra.position.y)) / oh); // lips

		// The lip is set to the skater's height so distance checks are not thrown off by the
		// vertical gap.
		targetLipPos = new Vector3(targetLipPos.x, skater.Tra.position.y, targetLipPos.z);
		if (activeCubeDebug)
		{
			cubeWhite.position = randPosHoriz;
			cubeRed.position = targetLipPos;
		}



		// 置いてきている場合
		if (Vector3.Distance(targetLipPos, randPosHoriz) > Vector3.Distance(traPos, randPosHoriz)
			&& skater.skst.state != SkaterState.State.RANDING && skater.skst.state != SkaterState.State.AIR)
		{
			skater.VecPush = new Vector2(0, -1);

			targetLipPos = randPosHoriz - traFor * skater.Rigi.velocity.magnitude * Time.deltaTime * 65 * (0.5f + 0.5f * (oh - (targetRh - skater.Tra.position.y)) / oh); // lips

			targetLipPos = new Vector3(targetLipPos.x, skater.Tra.position.y, targetLipPos.z);
			if (activeCubeDebug)
			{
				cubeRed.position = targetLipPos;
			}
			return;
		}



		// Realignment by speed band: under 3 it goes straight, from 3 to 7 it turns gently, and at
		// 7 or more it turns hard, away from the rail side; it ends within ±5° of the axis or
		// beyond 12 units.
		if (flgResetApproach)
		{
			// ぬるぬるのやつ。だけど、強引だよなぁ
			// なんか、鋭角に入ったまま平行移動してって。
			if (skater.Rigi.velocity.magnitude < 3)
			{
				skater.VecPush = new Vector2(0, 1);
			}
			else if (skater.Rigi.velocity.magnitude >= 3 && skater.Rigi.velocity.magnitude < 7)
			{
				if (jibToSkate > 0)
				{
					skater.VecPush = new Vector2(-0.2f, 0.8f);
				}
				else
				{
					skater.VecPush = new Vector2(0.2f, 0.8f);
				}
			}
			else
			{
				if (jibToSkate > 0)
				{
					skater.VecPush = new Vector2(-1, -0.3f);
				}
				else
				{
					skater.VecPush = new Vector2(1, -0.3f);
				}
			}

			if (jibToSkate > -5 && jibToSkate < 5)
			{
				flgResetApproach = false;
			}

			if (Vector3.Distance(traPos, randPosHoriz) > 12)
			{
				flgResetApproach = false;
			}
			return;
		}


		// 行き先が見えているなら、まあええやん
		if (angle < -2)
		{
			if (angle < -5)
			{
				skater.VecPush = new Vector2(-1, -0.3f);
			}
			else
			{
				skater.VecPush = new Vector2(-0.2f, 0.8f);
			}
		}
		else if (angle > 2)
		{
			if (angle > 5)
			{
				skater.VecPush = new Vector2(1, -0.3f);
			}
			else
			{
				skater.VecPush = new Vector2(0.2f, 0.8f);
			}
		}
		else
		{
			skater.VecPush = new Vector2(0, 1);
		}
	}

	#region static

	/// <summary>
	/// Defaults only: GetTarget overwrites radius per ramp, and railLenHalf and targetRh per rail;
	/// oh scales the lip factor.
	/// </summary>
	float radius = 5.0f;
	float oh = 1.75f;
	float targetRh = 1.5f;
	float railLenHalf = 2;

	/// <summary>
	/// Shown in the Inspector to show whether the forward probe hit.
	/// </summary>
	[SerializeField]
	bool isHitSearch;
	[SerializeField]
	float disOver, disMiddle, disUnder;
	[SerializeField]
	string nameOver, nameMiddle, nameUnder;
	bool rayOver, rayMiddle, rayUnder;
	/// <summary>
	/// Raycast results are kept in fields and reused across steps.
	/// </summary>
	RaycastHit hitSearch;
	RaycastHit hitUnder;
	RaycastHit hitMiddle;
	RaycastHit hitOver;
	RaycastHit hitR;
	RaycastHit hitL;

	RaycastHit hitDansa;
	RaycastHit hitC;

	RaycastHit hitHigh;

	Vector3 randAxis;
	Vector3 toRandVec;

	Vector3 gtrv;
	Vector3 dirRay;

	/// <summary>
	/// Defaults to 2 and is overwritten per ramp in GetTarget.
	/// </summary>
	float jfo = 2;
	float radian;
	float degree;
	float tan;

	Vector3 axis;
	float angle;
	float radJibfToAi;
	float cosJibfToAi;
	float sinJibfToAi;

	bool onVelStop;

	#endregion
}
