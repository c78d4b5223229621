/*
 * Make builds objects by reflection: each Slot call creates a child named after a component's
 * field and stores into that field the child itself or a component on it, setting the references a
 * scene file would hold. SoloPark.Build uses these helpers to assemble the solo scene in order:
 * light, camera, park editor, connector, the joystick and skate canvases, then the main Canvas
 * with UIController and each screen, and finally the Attach object with ProgressManager. Build
 * reads Host.Current.ServerUrl and loads the TrickBar row from Resources, so Host.Current must be
 * set and RegisterRows must have run first, as Host.Start arranges.
 */
using System;
using System.Reflection;
using CompleteProject;
using MK.Glow;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Small helpers for scene builders: children, widgets and the serialized fields a scene file
// would have set. A field's slot is a child named after the field that carries the field's type.
public static class Make {
	/// <summary>
	/// Instance fields of any visibility; FieldOf adds DeclaredOnly and walks base types itself.
	/// </summary>
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// A root object; ui gives it a RectTransform (a canvas).
	public static GameObject Root(string name, bool ui = true, bool active = true) {
		var g = new GameObject(name);
		if (ui) g.GetComponent<RectTransform>();
		if (!active) g.SetActive(false);
		return g;
	}

	// A child of parent (a UI object when the parent is one).
	public static GameObject Child(Transform parent, string name, bool active = true) {
		var g = new GameObject(name);
		if (parent is RectTransform) g.GetComponent<RectTransform>();
		// worldPositionStays is false, so the child keeps the default local position, rotation and
		// scale under its parent.
		g.transform.SetParent(parent, false);
		if (!active) g.SetActive(false);
		return g;
	}

	public static T Add<T>(Transform parent, string name, bool active = true) where T : Component {
		return Child(parent, name, active).AddComponent<T>();
	}

	public static Text Text(Transform parent, string name, string text = "") {
		Text t = Add<Text>(parent, name);
		t.text = text;
		return t;
	}

	public static Button Button(Transform parent, string name, bool active = true) {
		Button b = Add<Button>(parent, name, active);
		// Callers take this Image back from the button, as FillEditParkUI does for the texture tab
		// images.
		b.gameObject.AddComponent<Image>();
		return b;
	}

	// The slot of owner's field: a child of parent named after the field, carrying the field's
	// type (a plain object for GameObject), set into the field.
	public static GameObject Slot(Component owner, Transform parent, string field, bool active = true) {
		FieldInfo f = FieldOf(owner, field);
		GameObject g = Child(parent, field, active);
		Type t = f.FieldType;
		// A GameObject field gets the child itself; otherwise a component of the field's type that
		// the new object already has is reused before one is added.
		object v = t == typeof(GameObject) ? g : g.GetComponent(t) ?? g.AddComponent(t);
		// A Button slot also gets an Image, the same as Make.Button, so EditTrick can read the tab
		// images back from the tab buttons.
		if (v is Button) g.AddComponent<Image>();
		f.SetValue(owner, v);
		return g;
	}

	// Slots of several fields under parent, all active.
	public static void Slots(Component owner, Transform parent, params string[] fields) {
		foreach (string f in fields) Slot(owner, parent, f);
	}

	// Sets or reads a field (private ones too) by name.
	public static void Set(object target, string field, object value) { FieldOf(target, field).SetValue(target, value); }
	/// <summary>
	/// The cast throws if T does not match the field's stored value, so T must be the field's type
	/// or a base of it.
	/// </summary>
	public static T Get<T>(object target, string field) { return (T)FieldOf(target, field).GetValue(target); }

	static FieldInfo FieldOf(object target, string field) {
		// Starting at the runtime type and moving to each base with DeclaredOnly finds private
		// fields declared on base classes; the most derived field with the name wins.
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(field, All | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		// A misspelled field name stops the builder here, naming the owner's type.
		throw new ArgumentException(target.GetType().Name + " has no field " + field);
	}
}

// The solo park scene: the objects the scene file held, and what blank objects can't give.
// Screens that start hidden are made inactive; every other engine field is left to the engine's
// blank objects.
public static class SoloPark {

	public static void Build() {
		var light = Make.Root("Directional Light", false).AddComponent<Light>();
		// FpsView receives this light at the end of Build, and Host.Show prints its shadows
		// setting.
		light.shadows = LightShadows.Soft;

		GameObject cam = Make.Root("Main Camera", false);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraController>();
		cam.AddComponent<MKGlowFree>();
		cam.AddComponent<PictureController>();

		GameObject pe = Make.Root("ParkEditor", false);
		ParkEditor parkEditor = pe.AddComponent<ParkEditor>();
		pe.AddComponent<JibList>();
		pe.AddComponent<ParkGenerator>();
		// The editor's children (ground, cursors, guides) hang off the same object that carries
		// JibList and ParkGenerator.
		ParkParts.BuildEditor(parkEditor);

		Make.Root("EventSystem", false).AddComponent<EventSystem>();
		// Host.Current and its server must exist before the scene builds, since the connector's
		// address comes from them.
		Make.Root("Connector", false).AddComponent<Connect>().ServerUrl = Host.Current.ServerUrl;

		// the two joysticks; the ollie stick is the ollie button
		GameObject canvasJoy = Make.Root("CanvasJoy", true, false);
		// UIController receives this stick's RectTransform below.
		GameObject joy = Make.Child(canvasJoy.transform, "JoyStick");
		// One object serves as UISkate's ollie button and as UIController's ollie stick rect.
		ButtonUD btnOllie = Make.Child(canvasJoy.transform, "btnOllie").AddComponent<ButtonUD>();

		// Hidden at first; ProgressManager receives this canvas and the joystick canvas as
		// goCanvasSkate and goCanvasJoy.
		GameObject canvasSkate = Make.Root("CanvasSkate", true, false);
		UISkate skate = canvasSkate.AddComponent<UISkate>();
		Transform onSkate = Make.Child(canvasSkate.transform, "UiOnSkate").transform;
		Make.Slots(skate, onSkate, "btnMenu", "btnReturn", "btnRun", "btnCoffin");
		Make.Slot(skate, onSkate, "btnSkateBack", false);
		Make.Set(skate, "btnOllie", btnOllie);
		// Slot returns the new child, so the inner call puts txScore inside its hidden goScore
		// panel while txScore itself stays active.
		Make.Slot(skate, Make.Slot(skate, onSkate, "goScore", false).transform, "txScore");
		Make.Slot(skate, Make.Slot(skate, onSkate, "goEx", false).transform, "txEx");
		foreach (string f in new[] { "goBgTrickName", "txTrick", "goBgTrickNameNext", "txTrickNext", "goSmooth" }) Make.Slot(skate, onSkate, f, false);

		GameObject canvas = Make.Root("Canvas");
		Transform cv = canvas.transform;
		UIController uic = canvas.AddComponent<UIController>();
		// UIController and UISkate share the UiOnSkate panel.
		Make.Set(uic, "goUiOnSkate", onSkate.gameObject);
		Make.Set(uic, "rectUiJoyStick", joy.GetComponent<RectTransform>());
		Make.Set(uic, "rectUiJoyStickOllie", btnOllie.GetComponent<RectTransform>());
		// The menu button is read back from UISkate, so UISkate's slots must exist before this
		// line.
		Make.Set(uic, "btnMenu", Make.Get<Button>(skate, "btnMenu"));
		Make.Slot(uic, cv, "btnBack", false);
		// Left empty and hidden here; BattlePark.Build fills it with the battle screen.
		Make.Slot(uic, cv, "goUiBattle", false);

		Header(cv);
		MainMenu(cv);
		UIEditSkater es = Make.Child(cv, "EditSkater").AddComponent<UIEditSkater>();
		// BtnCheck is assigned directly and starts hidden.
		es.BtnCheck = Make.Button(es.transform, "BtnCheck", false);
		EditTrick(cv);
		EditPark(cv);
		OtherPark(cv);
		Make.Child(cv, "Class", false).AddComponent<UIClass>();
		Make.Child(cv, "Rank", false).AddComponent<UIRank>();
		Visitor(cv);
		Ex(cv);
		Setting(cv);
		Gacha(cv);
		PopGoPark(cv);
		Dialog(cv);

		// last, so that ProgressManager.Awake (the login, or the whole start when a user is
		// already logged in) runs after every other Awake
		GameObject attach = Make.Root("Attach", false);
		ProgressManager pm = attach.AddComponent<ProgressManager>();
		attach.AddComponent<GameSound>();
		Make.Set(attach.AddComponent<FpsView>(), "light", light);
		// Host.Start has already built the skater prefab, so this call returns that same object.
		pm.prefabSkaterPeer = SkaterPrefab.Build();
		Make.Set(pm, "goCanvasSkate", canvasSkate);
		Make.Set(pm, "goCanvasJoy", canvasJoy);
	}

	static void Header(Transform cv) {
		UIHeader h = Make.Child(cv, "Header").AddComponent<UIHeader>();
		// Host.Show reads txName, txX, txCoin and txSta from these header slots.
		Transform g = Make.Slot(h, h.transform, "goHeader", false).transform;
		Make.Slot(h, g, "txName");
		// shown while the look editor is open (UIController.OpenEditSkater)
		Make.Slot(h, g, "btnName", false);
		Make.Slot(h, g, "inputName", false);
		Make.Slots(h, Make.Slot(h, g, "goX").transform, "txX", "btnAddX");
		Make.Slots(h, Make.Slot(h, g, "goCoin").transform, "txCoin", "btnAddCoin");
		Make.Slots(h, Make.Slot(h, g, "goSta").transform, "txSta", "btnAddSta");
	}

	static void MainMenu(Transform cv) {
		UIMainMenu m = Make.Child(cv, "MainMenu").AddComponent<UIMainMenu>();
		Transform g = Make.Slot(m, m.transform, "goMainBtns", false).transform;
		Make.Slots(m, g, "btnEditSkater", "btnEditTrick", "btnEditPark", "btnGoMy", "btnGoOther", "btnGoOnline", "btnSetting");
		// Make.Text adds the label as a plain child without setting any field of the menu, unlike
		// the Slot calls.
		Make.Text(Make.Slot(m, g, "btnClass").transform, "txClass");
		Make.Text(Make.Slot(m, g, "btnVisitor").transform, "txVisitor");
		Make.Text(Make.Slot(m, g, "btnEx").transform, "txEx");
		Make.Slots(m, Make.Slot(m, m.transform, "goInfoVisit", false).transform, "txInfoVisit", "btnCloseInfoVisit");
	}

	static void EditTrick(Transform cv) {
		UIEditTrick t = Make.Child(cv, "EditTrick").AddComponent<UIEditTrick>();
		Transform g = Make.Slot(t, t.transform, "goTrick", false).transform;
		Make.Slots(t, g, "btnGachaList", "btnNewTrick1", "btnNewTrick11", "btnTabAir", "btnTabGrind");
		// The Image comes from the Button slot, which added one.
		Make.Set(t, "imgTabAir", Make.Get<Button>(t, "btnTabAir").GetComponent<Image>());
		Make.Set(t, "imgTabGrind", Make.Get<Button>(t, "btnTabGrind").GetComponent<Image>());
		// the lists sit in scroll views: content, viewport, scroll (the tabs switch the scrolls)
		Make.Slot(t, Make.Child(Make.Child(g, "ScrollAir").transform, "Viewport").transform, "goListContentAir");
		// ScrollGrind starts inactive, so the grind list is hidden while its content slot is
		// itself active.
		Make.Slot(t, Make.Child(Make.Child(g, "ScrollGrind", false).transform, "Viewport").transform, "goListContentGrind");
		Make.Slots(t, Make.Slot(t, g, "goGachaList", false).transform, "txGachaList", "btnGachaListClose");
	}

	static void EditPark(Transform cv) {
		UIEditPark p = Make.Child(cv, "EditPark").AddComponent<UIEditPark>();
		Transform r = p.transform;
		Make.Slot(p, r, "goOutline", false);
		Transform right = Make.Slot(p, r, "RightBoard", false).transform;
		Make.Slots(p, right, "btnAdd", "btnTexAll", "btnEnd", "btnRelease", "btnReserve");
		Make.Slot(p, right, "onNoSelectBoard");
		Transform sel = Make.Slot(p, right, "onSelectBoard", false).transform;
		Make.Slots(p, sel, "btnMove", "btnRot", "btnScale", "btnTexEach", "btnRemove", "btnCopy");
		// The snap button's label starts as "OFF" and is a plain child, not a field of the screen.
		Make.Text(Make.Slot(p, sel, "btnSnap").transform, "txOnOff", "OFF");
		Transform add = Make.Slot(p, r, "AddBoard", false).transform;
		Make.Slot(p, Make.Slot(p, add, "btnCoinHeader").transform, "txCoinHeaderNum");
		Transform pop = Make.Slot(p, add, "addPop", false).transform;
		Make.Slots(p, pop, "imgAddPopThm", "goAddPopCoinThm", "txAddPopCoinNum", "btnAddPopYes", "btnAddPopNo");
		Make.Slots(p, Make.Slot(p, r, "TextureBoard", false).transform, "texBankBoard", "texRailBoard", "texCtnBoard");
		Transform undoRedo = Make.Slot(p, r, "UndoRedoBoard", false).transform;
		Make.Slot(p, undoRedo, "btnUndo", false);
		Make.Slot(p, undoRedo, "btnRedo", false);
		Make.Slots(p, Make.Slot(p, r, "captureBoard", false).transform, "btnCapture", "btnCaptureCancel");
		// FillEditParkUI reads AddBoard, TextureBoard and the three texture boards through
		// Make.Get, so it must run after their slots are set.
		ParkParts.FillEditParkUI(p);
	}

	static void OtherPark(Transform cv) {
		UIOtherPark o = Make.Child(cv, "OtherPark").AddComponent<UIOtherPark>();
		Transform g = Make.Slot(o, o.transform, "goOther", false).transform;
		Make.Slot(o, Make.Slot(o, g, "btnTabNew").transform, "txTabNew");
		Make.Slot(o, Make.Slot(o, g, "btnTabPick").transform, "txTabPick");
		Make.Slot(o, Make.Slot(o, g, "goNew").transform, "goContentNew");
		// The pick tab's content starts hidden and the new tab's shows.
		Make.Slot(o, Make.Slot(o, g, "goPick", false).transform, "goContentPick");
	}

	static void Visitor(Transform cv) {
		UIVisitor v = Make.Child(cv, "Visitor", false).AddComponent<UIVisitor>();
		Make.Slots(v, v.transform, "txVisitorNum", "goListContent");
		Make.Slots(v, Make.Slot(v, v.transform, "goClose", false).transform, "txCloseA", "txCloseB");
	}

	static void Ex(Transform cv) {
		UIEx e = Make.Child(cv, "Ex", false).AddComponent<UIEx>();
		Make.Slots(e, e.transform, "txEx", "btnExSta", "btnExCoin", "btnExX");
	}

	static void Setting(Transform cv) {
		UISetting s = Make.Child(cv, "Setting", false).AddComponent<UISetting>();
		Transform r = s.transform;
		Make.Slot(s, r, "txId");
		// each switch: its knob and the two halves that a tap or a drag reads
		foreach (string[] row in new[] { new[] { "Lang", "Ja", "En" }, new[] { "Sound", "On", "Off" }, new[] { "Bot", "On", "Off" } }) {
			Transform t = Make.Child(r, row[0]).transform;
			Make.Slots(s, t, "rect" + row[0], "btn" + row[0] + row[1], "btn" + row[0] + row[2]);
		}
		Make.Slot(s, r, "btnPolicy");
		Make.Slots(s, Make.Slot(s, r, "goPolicy", false).transform, "goTxPolicyJa", "goTxPolicyEn", "btnPolicyDetail");
	}

	static void Gacha(Transform cv) {
		UIGacha g = Make.Child(cv, "Gacha").AddComponent<UIGacha>();
		Make.Slots(g, Make.Slot(g, g.transform, "goCard", false).transform, "txStar", "txTrick", "txScore", "txCount");
		Make.Slot(g, g.transform, "btnTap", false);
		Make.Slot(g, g.transform, "btnOkSingle", false);
		Transform res = Make.Slot(g, g.transform, "goResult", false).transform;
		Make.Slot(g, res, "btnOkResult");
		// The row registered by RegisterRows; without it this load fails before the eleven copies
		// are made.
		GameObject bar = Resources.Load<GameObject>("Prefab/ui/TrickBar");
		var bars = new UITrickBar[11];
		// Eleven result rows, each placed under goResult.
		for (int i = 0; i < bars.Length; i++) bars[i] = UnityEngine.Object.Instantiate(bar, res).GetComponent<UITrickBar>();
		Make.Set(g, "resultBars", bars);
	}

	static void PopGoPark(Transform cv) {
		UIPopGoPark p = Make.Child(cv, "PopGoPark").AddComponent<UIPopGoPark>();
		Transform g = Make.Slot(p, p.transform, "goPop", false).transform;
		Make.Slots(p, g, "txName", "rectTxPark", "imgPark", "btnGoPark", "goNotOpen");
		// the popup's own skater model: a copy of the skater's model (no Skater, so it only shows)
		GameObject model = Make.Child(g, "PopSkater");
		Make.Set(p, "skaterEdit", model.AddComponent<SkaterEdit>());
		// The search includes inactive children and finds the prefab's model object, which carries
		// the Animator.
		GameObject m = SkaterPrefab.Build().GetComponentInChildren<Animator>(true).gameObject;
		// The copy takes the source's name instead of the clone name Instantiate would give it.
		UnityEngine.Object.Instantiate(m, model.transform).name = m.name;
	}

	static void Dialog(Transform cv) {
		GameObject d = Make.Child(cv, "Dialog");
		UIDialog ui = d.AddComponent<UIDialog>();
		// Purchaser shares the dialog's object; its price texts go inside the X purchase buttons
		// below.
		Purchaser pu = d.AddComponent<Purchaser>();
		Transform r = d.transform;
		Make.Slots(ui, Make.Slot(ui, r, "goDialog", false).transform, "txQuestion", "btnYes", "btnNo", "btnOk");
		Make.Slots(ui, Make.Slot(ui, r, "goXtoCoin", false).transform, "btnCoin100", "btnCoin500", "btnCoin1000", "btnCoin3000", "btnCoinBack");
		Transform x = Make.Slot(ui, r, "goX", false).transform;
		// The outer Slot sets UIDialog's btnX10 and the others, and each returned button object
		// holds Purchaser's matching txPrice slot, for example btnX50 holding txPrice50.
		foreach (string n in new[] { "10", "50", "100", "300" }) Make.Slot(pu, Make.Slot(ui, x, "btnX" + n).transform, "txPrice" + n);
		Make.Slot(ui, x, "btnXBack");
		Transform rv = Make.Slot(ui, r, "goReview", false).transform;
		Make.Slots(ui, rv, "txReview01", "txReview02");
		// Each review button holds its own label slot on UIDialog.
		Make.Slot(ui, Make.Slot(ui, rv, "btnReviewYes").transform, "txBtnReviewYes");
		Make.Slot(ui, Make.Slot(ui, rv, "btnReviewNo").transform, "txBtnReviewNo");
	}

	// The list rows the screens load from Resources (Prefab/ui/...), registered once per start.
	public static void RegisterRows() {
		// The rows are built between BeginPrefab and EndPrefab and registered only after
		// EndPrefab, the same order ParkParts and SkaterPrefab follow.
		Engine.BeginPrefab();
		GameObject bar = Make.Root("TrickBar");
		UITrickBar tb = bar.AddComponent<UITrickBar>();
		// These fields have no child object, so they are set directly instead of through Slot.
		Make.Set(tb, "button", bar.AddComponent<Button>());
		Make.Set(tb, "colorAdd", Color.cyan);
		Make.Set(tb, "colorMinus", Color.red);
		// The slot's object gets a Text that reads ON; goTutaOff below gets OFF.
		Make.Slot(tb, bar.transform, "goTutaOn").AddComponent<Text>().text = "ON";
		Make.Slot(tb, bar.transform, "goTutaOff").AddComponent<Text>().text = "OFF";
		Make.Slots(tb, bar.transform, "txIconType", "txStar", "txTrickName", "txScoreAdd", "txScore");

		GameObject thm = Make.Root("thmPark");
		thm.AddComponent<Image>();
		thm.AddComponent<Button>();

		GameObject row = Make.Root("VisitorBar");
		UIVisitorBar vb = row.AddComponent<UIVisitorBar>();
		Make.Set(vb, "btnThis", row.AddComponent<Button>());
		Make.Slots(vb, row.transform, "imgFace", "txName", "txTime", "txEx");
		Engine.EndPrefab();
		Engine.RegisterPrefab("Prefab/ui/TrickBar", bar);
		Engine.RegisterPrefab("Prefab/ui/thmPark", thm);
		Engine.RegisterPrefab("Prefab/ui/VisitorBar", row);
	}
}
