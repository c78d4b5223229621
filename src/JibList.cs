using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The placed park pieces (beside ParkEditor): each as a Jib by its deploy index, the undo/redo
/// steps as UnReAct, and the park file (JibListForJson of JJ). Pieces are named "ddd_ppp" (deploy
/// index, prefab id) under ParkEditor; a removed piece is parked inactive at y = -100.
/// </summary>
public class JibList : MonoBehaviour {

	// Material slots of a renderer, as the prefabs name their materials ("bank_03", "rail_08"):
	// bank, edge, rail, container. A material from GetMaterial is named "tex_NN".
	static readonly string[] slotNames = {"bank", "edge", "rail", "ctn"};

	// Every piece made, by deploy index (parked ones too), and its prefab id.
	List<Transform> tras = new List<Transform>();
	List<int> idps = new List<int>();
	// The state last recorded per piece: the "from" of its next undo step.
	Dictionary<Transform, Jib> lastStatus = new Dictionary<Transform, Jib>();
	// The saved pieces (ReserveAllJib), written by FileJson.
	List<Jib> reserved = new List<Jib>();
	List<UnReAct> actions = new List<UnReAct>();
	int numAction;
	// A piece's appearance is recorded by AddJib before its caller sets its pose; the step takes
	// the pose it has at the next call here (before the piece can be selected and moved).
	UnReAct pendingAdd;
	Transform pendingTra;
	// Per renderer: the index in its materials of each slot, -1 for none (read once, from the
	// prefab's own material names).
	Dictionary<Transform, int[]> slotsByTra = new Dictionary<Transform, int[]>();
	Dictionary<int, Material> materials = new Dictionary<int, Material>();

	// Takes the current state of every placed piece as the saved state. A warp point is followed
	// by its twin, as deployPark reads them.
	public void ReserveAllJib () {
		settlePending();
		reserved.Clear();
		var done = new HashSet<Transform>();
		for (int i = 0; i < tras.Count; i++) {
			reserveOne(tras[i], done);
			if (idps[i] == 59 && tras[i].gameObject.activeSelf) {
				WarpCol warp = tras[i].GetComponentInChildren<WarpCol>();
				if (warp != null && warp.ToWarp != null) {
					reserveOne(warp.ToWarp, done);
				}
			}
		}
	}

	void reserveOne (Transform tra, HashSet<Transform> done) {
		if (!tras.Contains(tra) || !tra.gameObject.activeSelf || !done.Add(tra)) {
			return;
		}
		Jib j = getStatus(tra);
		// Compound pieces keep their materials on the "JibChild" children, all alike.
		Transform matTra = tra;
		if (j.idPrefab >= 500) {
			foreach (Transform child in tra) {
				if (child.tag == "JibChild") {
					matTra = child;
					break;
				}
			}
		}
		int[] ids = GetMatIdsByTra(matTra);
		j.idMatBank = ids[0];
		j.idMatEdge = ids[1];
		j.idMatRail = ids[2];
		j.idMatContainer = ids[3];
		reserved.Add(j);
	}

	// Writes the saved pieces as JibListForJson (idmg: ground texture id; per piece a = idPrefab,
	// b = idDeploy, c/d/e = position/rotation/scale as strToVec reads them, f/g/h/i = bank, edge,
	// rail, container material ids, -1 for none) to DB.GetParkJsonPath() and to dbJib.JsonParkMy.
	public void FileJson () {
		var jl = new JibListForJson();
		jl.idmg = getGroundId();
		jl.parkInfo = new List<JJ>();
		foreach (Jib j in reserved) {
			JJ z = new JJ();
			z.a = j.idPrefab;
			z.b = j.idDeploy;
			z.c = vecToStr(j.pos);
			z.d = vecToStr(j.rot);
			z.e = vecToStr(j.sca);
			z.f = j.idMatBank;
			z.g = j.idMatEdge;
			z.h = j.idMatRail;
			z.i = j.idMatContainer;
			jl.parkInfo.Add(z);
		}
		string json = JsonUtility.ToJson(jl);
		DB.instance.dbJib.JsonParkMy = json;
		System.IO.File.WriteAllText(DB.instance.GetParkJsonPath(), json);
	}

	// The ground texture ParkEditor shows: "Texture/jib/floor_NN" gives NN.
	int getGroundId () {
		Transform ground = transform.Find("ground");
		if (ground == null) {
			return 0;
		}
		Texture tex = ground.GetComponent<Renderer>().sharedMaterial.mainTexture;
		int id;
		if (tex == null || !int.TryParse(tex.name.Substring(tex.name.LastIndexOf('_') + 1), out id)) {
			return 0;
		}
		return id;
	}

	string vecToStr (Vector3 v) {
		return v.x.ToString(CultureInfo.InvariantCulture) + "," + v.y.ToString(CultureInfo.InvariantCulture) + "," + v.z.ToString(CultureInfo.InvariantCulture);
	}

	// Drops the undo and redo steps (after loading or saving a park); the pieces' current states
	// become the states the next steps start from.
	public void ResetAction () {
		settlePending();
		actions.Clear();
		numAction = 0;
		foreach (Transform tra in tras) {
			lastStatus[tra] = getStatus(tra);
		}
	}

	// Forgets the materials loaded so far (before another park is deployed), so that the ones no
	// longer shown can be unloaded.
	public void ClearAllMatTex () {
		materials.Clear();
	}

	// Number of pieces placed (not parked).
	public int GetJibsCount () {
		settlePending();
		int n = 0;
		foreach (Transform tra in tras) {
			if (tra.gameObject.activeSelf) {
				n++;
			}
		}
		return n;
	}

	// Parses "x,y,z" ('.' as decimal point) as FileJson writes it.
	public Vector3 strToVec (string str) {
		string[] s = str.Split(',');
		return new Vector3(float.Parse(s[0], CultureInfo.InvariantCulture), float.Parse(s[1], CultureInfo.InvariantCulture), float.Parse(s[2], CultureInfo.InvariantCulture));
	}

	// The piece's material ids {bank, edge, rail, container}, -1 for a slot it doesn't have.
	public int[] GetMatIdsByTra (Transform tra) {
		settlePending();
		int[] ids = {-1, -1, -1, -1};
		Renderer ren = tra.GetComponent<Renderer>();
		if (ren == null) {
			return ids;
		}
		Material[] mats = ren.sharedMaterials;
		int[] slots;
		if (!slotsByTra.TryGetValue(tra, out slots)) {
			slots = new int[] {-1, -1, -1, -1};
			for (int m = 0; m < mats.Length; m++) {
				int s = System.Array.IndexOf(slotNames, mats[m].name.Split('_')[0]);
				if (s >= 0) {
					slots[s] = m;
				}
			}
			slotsByTra[tra] = slots;
		}
		for (int s = 0; s < 4; s++) {
			int id;
			if (slots[s] >= 0 && slots[s] < mats.Length && int.TryParse(mats[slots[s]].name.Substring(mats[slots[s]].name.LastIndexOf('_') + 1), out id)) {
				ids[s] = id;
			}
		}
		return ids;
	}

	// Material of id (Resources, loaded once and kept).
	public Material GetMaterial (int id) {
		Material mat;
		if (!materials.TryGetValue(id, out mat)) {
			mat = Resources.Load<Material>("Material/jib/tex_" + id.ToString("00"));
			materials[id] = mat;
		}
		return mat;
	}

	// Deploy index of a parked (removed, inactive) piece of prefab idp to reuse, or -1.
	public int IsExistJibUnder (int idp) {
		settlePending();
		for (int i = 0; i < tras.Count; i++) {
			if (idps[i] == idp && !tras[i].gameObject.activeSelf) {
				return i;
			}
		}
		return -1;
	}

	// The prefab of piece idp: Resources "Prefab/jib/" + idp as three digits, e.g. "Prefab/jib/059".
	public GameObject GetPrefab (int idp) {
		return Resources.Load<GameObject>("Prefab/jib/" + idp.ToString("000"));
	}

	// Registers piece tra of prefab idp: a new one gets the next deploy index (returned); a reused
	// one keeps idd. Records the appearance as an undo step.
	public int AddJib (Transform tra, int idp, int idd = -1) {
		settlePending();
		Jib from;
		if (idd == -1) {
			idd = tras.Count;
			tras.Add(tra);
			idps.Add(idp);
			// Before it appeared, a new piece counts as parked.
			from = getStatus(tra, idd, idp);
			from.pos = new Vector3(from.pos.x, -100f, from.pos.z);
			from.rot = Vector3.zero;
			from.sca = Vector3.one;
		} else {
			from = lastStatus.ContainsKey(tra) ? lastStatus[tra] : getStatus(tra, idd, idp);
		}
		pendingAdd = new UnReAct();
		pendingAdd.fromStatus = from;
		pendingTra = tra;
		addAction(pendingAdd);
		return idd;
	}

	// Records tra's new position, rotation, scale as one undo step (from its last state to now).
	// A step that changed nothing is not kept.
	public void SetInfo (Transform tra) {
		settlePending();
		if (!tras.Contains(tra)) {
			return;
		}
		Jib to = getStatus(tra);
		Jib from;
		if (!lastStatus.TryGetValue(tra, out from)) {
			lastStatus[tra] = to;
			return;
		}
		if (from.pos == to.pos && from.rot == to.rot && from.sca == to.sca) {
			return;
		}
		UnReAct act = new UnReAct();
		act.fromStatus = from;
		act.toStatus = to;
		addAction(act);
		lastStatus[tra] = to;
	}

	void addAction (UnReAct act) {
		// A new step drops the steps that were undone.
		actions.RemoveRange(numAction, actions.Count - numAction);
		actions.Add(act);
		numAction = actions.Count;
	}

	// Gives the last appearance its pose, set by the caller after AddJib.
	void settlePending () {
		if (pendingAdd == null) {
			return;
		}
		pendingAdd.toStatus = getStatus(pendingTra);
		lastStatus[pendingTra] = pendingAdd.toStatus;
		pendingAdd = null;
		pendingTra = null;
	}

	Jib getStatus (Transform tra) {
		int idd = tras.IndexOf(tra);
		return getStatus(tra, idd, idps[idd]);
	}

	Jib getStatus (Transform tra, int idd, int idp) {
		Jib j = new Jib();
		j.idDeploy = idd;
		j.idPrefab = idp;
		j.pos = tra.position;
		j.rot = tra.eulerAngles;
		j.sca = tra.localScale;
		return j;
	}

	// Steps back: returns the state to restore (fromStatus of the last step), or null.
	public Jib Undo () {
		settlePending();
		if (numAction == 0) {
			return null;
		}
		numAction--;
		Jib j = actions[numAction].fromStatus;
		lastStatus[tras[j.idDeploy]] = j;
		return j;
	}

	// Steps forward again: returns the state to restore (toStatus), or null.
	public Jib Redo () {
		settlePending();
		if (numAction >= actions.Count) {
			return null;
		}
		Jib j = actions[numAction].toStatus;
		numAction++;
		lastStatus[tras[j.idDeploy]] = j;
		return j;
	}

	// There is a step to undo.
	public bool IsUndo () {
		settlePending();
		return numAction > 0;
	}

	// There is a step to redo.
	public bool IsRedo () {
		settlePending();
		return numAction < actions.Count;
	}

	// Number of undo steps since ResetAction (DB.SetParkMove on saving).
	public int GetActionCount () {
		settlePending();
		return numAction;
	}
}
