using UnityEngine;

/// <summary>
/// The skater prefab: the player, the bots and the battle's network copies are instances of it.
/// Built once per Engine.Reset and registered under its name ("Skater") for Instantiate,
/// Resources and the network stand-in.
/// </summary>
public static class SkaterPrefab {
	// Seconds of every placeholder clip.
	const float clipLength = 1f;

	static GameObject built;

	public static GameObject Build() {
		// Engine.Reset destroys the prefabs, and a destroyed object compares equal to null.
		if (built != null) {
			return built;
		}
		Engine.BeginPrefab();
		GameObject root;
		try {
			root = make();
		} finally {
			Engine.EndPrefab();
		}
		Engine.RegisterPrefab(root.name, root);
		// Registering fills unset serialized fields from the prefab's own objects, but Skater.skedi
		// must stay empty: StartSkater sets the skater up only while it is.
		root.GetComponent<Skater>().skedi = null;
		built = root;
		return root;
	}

	static GameObject make() {
		// The skater's colliders are on layer 2 ("Ignore Raycast"): its own downward rays and the
		// bots' searches must not hit them.
		int ignoreRaycast = LayerMask.NameToLayer("Ignore Raycast");
		var root = new GameObject("Skater");
		root.tag = "Skater";
		root.layer = ignoreRaycast;

		// About a rider and board: the ollie's 12600..18000 gives 5..7 m/s up, 1.3..2.6 m high.
		Rigidbody rb = root.AddComponent<Rigidbody>();
		rb.mass = 50f;
		rb.drag = 0.1f;
		SphereCollider body = root.AddComponent<SphereCollider>();
		body.radius = 0.3f;
		body.center = new Vector3(0, 0.3f, 0);

		Skater skater = root.AddComponent<Skater>();
		root.AddComponent<SkaterGrind>();
		root.AddComponent<SkaterScore>();
		root.AddComponent<SkaterRun>();
		root.AddComponent<SkaterEdit>();
		root.AddComponent<SkaterAI>();
		root.AddComponent<ThirdPersonNetwork>().enabled = false;
		root.AddComponent<PhotonView>();

		child(root, "defCamLocator", new Vector3(0, 2f, -4f), Quaternion.Euler(15f, 0, 0));
		child(root, "menuCamLocator", new Vector3(0, 1.3f, 1.2f), Quaternion.Euler(0, 180f, 0));
		child(root, "gachaCamLocator", new Vector3(2.5f, 1.2f, 2.5f), Quaternion.identity);
		child(root, "gachaNCamLocator", new Vector3(2.5f, 1.2f, -2.5f), Quaternion.identity);

		GameObject center = child(root, "CenterOfBalance", new Vector3(0, 0.7f, 0), Quaternion.identity);
		trigger(center, 0.25f);
		center.AddComponent<CenterCol>();
		GameObject under = child(root, "UnderOfBalance", new Vector3(0, 0.15f, 0), Quaternion.identity);
		trigger(under, 0.2f);
		under.AddComponent<UnderCol>();

		GameObject guard = child(root, "penetrateGuard", new Vector3(0, 1f, 0), Quaternion.identity);
		guard.layer = ignoreRaycast;
		CapsuleCollider capsule = guard.AddComponent<CapsuleCollider>();
		capsule.radius = 0.25f;
		capsule.height = 1.2f;

		// The board, nose to tail; it reaches below the wheels so it meets a rail it lands on.
		GameObject board = child(root, "NoseTailCol", Vector3.zero, Quaternion.identity);
		board.layer = ignoreRaycast;
		BoxCollider boardBox = board.AddComponent<BoxCollider>();
		boardBox.isTrigger = true;
		boardBox.center = new Vector3(0, 0.05f, 0);
		boardBox.size = new Vector3(0.25f, 0.3f, 0.8f);
		board.AddComponent<NoseTailCol>();

		skater.txmName = child(root, "name", new Vector3(0, 2.2f, 0), Quaternion.identity).AddComponent<TextMesh>();
		skater.txmRank = child(root, "rank", new Vector3(0, 2.5f, 0), Quaternion.identity).AddComponent<TextMesh>();

		GameObject effects = child(root, "effectsGacha", new Vector3(0, 0.5f, 0), Quaternion.identity);
		skater.effectsGacha = new ParticleSystem[] {
			child(effects, "effectStar", Vector3.zero, Quaternion.identity).AddComponent<ParticleSystem>(),
			child(effects, "effectStar4", Vector3.zero, Quaternion.identity).AddComponent<ParticleSystem>(),
			child(effects, "effectStar5", Vector3.zero, Quaternion.identity).AddComponent<ParticleSystem>(),
		};
		effects.SetActive(false);
		child(root, "sparks", Vector3.zero, Quaternion.identity).AddComponent<ParticleSystem>();

		model(root);

		skater.Tra = root.transform;
		skater.Rigi = rb;
		skater.CenterOfBalance = center.transform;
		return root;
	}

	// The model: Animator with a clip per SkaterState state (named after the state), the state
	// machine, the event receiver, and a renderer per wear part.
	static void model(GameObject root) {
		GameObject model = child(root, "model", Vector3.zero, Quaternion.identity);
		Animator animator = model.AddComponent<Animator>();
		foreach (SkaterState.State s in System.Enum.GetValues(typeof(SkaterState.State))) {
			bool loop = s == SkaterState.State.IDLE || s == SkaterState.State.PUSH || s == SkaterState.State.TURNRIGHT
				|| s == SkaterState.State.TURNLEFT || s == SkaterState.State.BRAKE || s == SkaterState.State.RUN
				|| s == SkaterState.State.RUNWAIT || s == SkaterState.State.AIR || s == SkaterState.State.COFFIN;
			animator.AddClip(s.ToString(), clipLength, loop);
		}
		animator.AddClip("PUSH", clipLength, true).AddEvent(new AnimationEvent { time = clipLength / 2, functionName = "PushKick" });
		animator.AddClip("RANDING", clipLength).AddEvent(new AnimationEvent { time = clipLength, functionName = "RandingEnd" });
		animator.AddClip("RUNRANDING", clipLength).AddEvent(new AnimationEvent { time = clipLength, functionName = "RunRandingEnd" });
		animator.AddClip("FALLOVER", clipLength).AddEvent(new AnimationEvent { time = clipLength, functionName = "FallOverEnd" });
		animator.AddClip("COFFINRETURN", clipLength).AddEvent(new AnimationEvent { time = clipLength, functionName = "CoffinEnd" });
		model.AddComponent<SkaterState>();
		model.AddComponent<EventReceiver>();
		foreach (string part in new string[] { "person", "head", "tops", "pants", "shoes", "cap", "glasses", "deck", "wheel" }) {
			child(model, part, Vector3.zero, Quaternion.identity).AddComponent<MeshRenderer>();
		}
	}

	static GameObject child(GameObject parent, string name, Vector3 pos, Quaternion rot) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = pos;
		go.transform.localRotation = rot;
		return go;
	}

	static void trigger(GameObject go, float radius) {
		go.layer = LayerMask.NameToLayer("Ignore Raycast");
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = radius;
	}
}
