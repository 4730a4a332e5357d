// Stand-in for the framework's UI layer: UIManager (windows built from their views under one
// overlay canvas, kept when closed and shown again when reopened), UIBase (objects found by name,
// click and drag listeners, items made from views) and UIWindowBase (the window life cycle).
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public enum UIType { Normal, GameUI }
public enum GuideModeType { normal }

public class UICameraData
{
    public string m_key;
    public Camera m_camera;
    public Transform m_root;
}

public class UILayerManager
{
    public List<UICameraData> UICameraList = new List<UICameraData>();
}

public static class UIManager
{
    /// <summary>The open windows by window name.</summary>
    public static Dictionary<string, List<UIWindowBase>> s_UIs = new Dictionary<string, List<UIWindowBase>>();
    private static readonly Dictionary<string, UIWindowBase> s_hideUIs = new Dictionary<string, UIWindowBase>();
    public static UILayerManager UILayerManager;

    internal static void Init()
    {
        s_UIs.Clear();
        s_hideUIs.Clear();
        var root = new GameObject("UIRoot");
        root.AddComponent<Canvas>();
        root.transform.sizeDelta = new Vector2(Screen.width, Screen.height);
        root.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
        var camera = new GameObject("UICamera").AddComponent<Camera>();
        UILayerManager = new UILayerManager();
        UILayerManager.UICameraList.Add(new UICameraData { m_key = "DefaultUI", m_camera = camera, m_root = root.transform });
    }

    private static Transform Root => UILayerManager.UICameraList[0].m_root;

    /// <summary>Builds the window from its view and keeps it hidden.</summary>
    public static T CreateUIWindow<T>() where T : UIWindowBase => (T)Create(typeof(T).Name);

    private static UIWindowBase Create(string name)
    {
        if (s_hideUIs.TryGetValue(name, out var kept)) return kept;
        var view = Resources.Load<GameObject>(name) ?? throw new KeyNotFoundException("No view for window " + name);
        var go = UnityEngine.Object.Instantiate(view, Root);
        go.SetActive(false);
        var ui = go.GetComponent<UIWindowBase>();
        ui.m_canvas = Root.GetComponent<Canvas>();
        ui.OnInit();
        ui.Liuhai();
        s_hideUIs[name] = ui;
        return ui;
    }

    public static T OpenUIWindow<T>() where T : UIWindowBase => (T)OpenUIWindow(typeof(T).Name);

    /// <summary>Shows the window on top of its kind: a GameUI window lies under the open Normal
    /// windows. One already open is closed and opened again, and a GameUI window closes the other
    /// GameUI windows.</summary>
    public static UIWindowBase OpenUIWindow(string name)
    {
        if (GetUI(name) != null) CloseUIWindow(GetUI(name));
        var ui = Create(name);
        if (ui.m_UIType == UIType.GameUI)
            foreach (var other in s_UIs.Values.SelectMany(l => l).Where(w => w.m_UIType == UIType.GameUI).ToList()) CloseUIWindow(other);
        s_hideUIs.Remove(name);
        if (!s_UIs.ContainsKey(name)) s_UIs[name] = new List<UIWindowBase>();
        s_UIs[name].Add(ui);
        ui.transform.SetAsLastSibling();
        int firstNormal = Root.Cast<Transform>().ToList().FindIndex(t => t.gameObject.activeSelf && t.GetComponent<UIWindowBase>()?.m_UIType == UIType.Normal);
        if (ui.m_UIType == UIType.GameUI && firstNormal >= 0) ui.transform.SetSiblingIndex(firstNormal);
        ui.gameObject.SetActive(true);
        ui.OnOpen();
        return ui;
    }

    public static void CloseUIWindow<T>(bool isPlayAnim = true) where T : UIWindowBase
    {
        var ui = GetUI(typeof(T).Name);
        if (ui != null) CloseUIWindow(ui);
    }

    public static void CloseUIWindow(UIWindowBase ui)
    {
        if (!s_UIs.TryGetValue(ui.name, out var list) || !list.Remove(ui)) return;
        ui.OnClose();
        ui.RemoveAllListener();
        ui.gameObject.SetActive(false);
        s_hideUIs[ui.name] = ui;
    }

    public static T GetUI<T>() where T : UIWindowBase => (T)GetUI(typeof(T).Name);
    private static UIWindowBase GetUI(string name) => s_UIs.TryGetValue(name, out var list) ? list.LastOrDefault() : null;

    /// <summary>True when every open window is one of the names.</summary>
    public static bool JustUI(params string[] names) => s_UIs.All(p => p.Value.Count == 0 || names.Contains(p.Key));

    /// <summary>True when all the named windows are open.</summary>
    public static bool CoexistUI(params string[] names) => names.All(n => GetUI(n) != null);

    public static void Tips(string text) => OpenUIWindow<TipsWindow>().RefreshTips(text);

    public static Camera GetCamera(string cameraKey) => UILayerManager.UICameraList.First(c => c.m_key == cameraKey).m_camera;

    public static Vector2 CanvasRealTomatchWidthOrHeight() => Root.GetComponent<RectTransform>().sizeDelta;
}

public delegate void InputEventHandle<T>(T inputEvent);

public class InputUIEventBase
{
    public string m_compName;
    public string m_pram;
}
public class InputUIOnClickEvent : InputUIEventBase { }
public class InputUIOnBeginDragEvent : InputUIEventBase { }
public class InputUIOnEndDragEvent : InputUIEventBase { }

/// <summary>Passes the drags of its object to the listeners added through UIBase.</summary>
public class InputUIDragListener : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    internal readonly List<InputEventHandle<InputUIOnBeginDragEvent>> begin = new List<InputEventHandle<InputUIOnBeginDragEvent>>();
    internal readonly List<InputEventHandle<InputUIOnEndDragEvent>> end = new List<InputEventHandle<InputUIOnEndDragEvent>>();
    public void OnBeginDrag(PointerEventData eventData) { foreach (var h in begin.ToList()) h(new InputUIOnBeginDragEvent { m_compName = name }); }
    public void OnEndDrag(PointerEventData eventData) { foreach (var h in end.ToList()) h(new InputUIOnEndDragEvent { m_compName = name }); }
}

public static class GameObjectExtensions
{
    public static void SetLayer(this GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform) child.gameObject.SetLayer(layer);
    }
}

public class UIBase : MonoBehaviour
{
    public string cameraKey = "DefaultUI";
    public Canvas m_canvas;
    public GameObject m_uiRoot => gameObject;
    public string UIEventKey => name;
    public RectTransform RectTransform => transform;

    private readonly Dictionary<string, GameObject> found = new Dictionary<string, GameObject>();
    private readonly List<(Button button, UnityEngine.Events.UnityAction action)> clicks = new List<(Button, UnityEngine.Events.UnityAction)>();
    private readonly Dictionary<string, List<UIBase>> items = new Dictionary<string, List<UIBase>>();

    public static implicit operator GameObject(UIBase ui) => ui.gameObject;

    /// <summary>The nearest object of that name below this one, inactive ones included. Objects are
    /// indexed when first asked for, so one taken out of the tree later is still found.</summary>
    public GameObject GetGameObject(string name)
    {
        if (found.TryGetValue(name, out var hit) && hit != null) return hit;
        var queue = new Queue<Transform>();
        queue.Enqueue(transform);
        while (queue.Count > 0)
        {
            var t = queue.Dequeue();
            if (!found.TryGetValue(t.name, out var known) || known == null) found[t.name] = t.gameObject;
            foreach (Transform c in t) queue.Enqueue(c);
        }
        return found.TryGetValue(name, out hit) && hit != null ? hit : throw new KeyNotFoundException($"{this.name} has no object {name}");
    }

    public Button GetButton(string name) => GetGameObject(name).GetComponent<Button>();
    public Image GetImage(string name) => GetGameObject(name).GetComponent<Image>();
    public Text GetText(string name) => GetGameObject(name).GetComponent<Text>();
    public TextMeshProUGUI GetTextProMesh(string name) => GetGameObject(name).GetComponent<TextMeshProUGUI>();
    public Toggle GetToggle(string name) => GetGameObject(name).GetComponent<Toggle>();
    public Slider GetSlider(string name) => GetGameObject(name).GetComponent<Slider>();
    public InputField GetInputField(string name) => GetGameObject(name).GetComponent<InputField>();
    public ScrollRect GetScrollRect(string name) => GetGameObject(name).GetComponent<ScrollRect>();
    public RectTransform GetRectTransform(string name) => GetGameObject(name).GetComponent<RectTransform>();

    public void SetText(string name, string text) => GetText(name).text = text;
    public void SetTextMeshProUGUI(string name, string text) => GetTextProMesh(name).text = text;
    public void SetImageSprite(Image image, string spriteName, bool isNativeSize = false)
    {
        image.sprite = ResourceManager.Load<Sprite>(spriteName);
        if (isNativeSize) image.SetNativeSize();
    }
    public void SetImageAlpha(string name, float alpha)
    {
        var image = GetImage(name);
        image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
    }
    public void SetAnchoredPosition(string name, float x)
    {
        var rt = GetRectTransform(name);
        rt.anchoredPosition = new Vector2(x, rt.anchoredPosition.y);
    }

    public void AddOnClickListener(string compName, InputEventHandle<InputUIOnClickEvent> callback, string parm = null)
    {
        var button = GetButton(compName);
        UnityEngine.Events.UnityAction action = () => callback(new InputUIOnClickEvent { m_compName = compName, m_pram = parm });
        button.onClick.AddListener(action);
        clicks.Add((button, action));
    }

    private InputUIDragListener DragListener(string compName) =>
        GetGameObject(compName).GetComponent<InputUIDragListener>() ?? GetGameObject(compName).AddComponent<InputUIDragListener>();
    public void AddBeginDragListener(string compName, InputEventHandle<InputUIOnBeginDragEvent> callback) => DragListener(compName).begin.Add(callback);
    public void AddEndDragListener(string compName, InputEventHandle<InputUIOnEndDragEvent> callback) => DragListener(compName).end.Add(callback);

    /// <summary>Removes what the Add...Listener calls added.</summary>
    public void RemoveAllListener()
    {
        foreach (var (button, action) in clicks) button.onClick.RemoveListener(action);
        clicks.Clear();
        foreach (var d in GetComponentsInChildren<InputUIDragListener>(true)) { d.begin.Clear(); d.end.Clear(); }
    }

    /// <summary>An item built from the view of that name under the parent.</summary>
    public UIBase CreateItem(string itemName, GameObject parent, bool isActive = true)
    {
        var go = Instantiate(ResourceManager.Load<GameObject>(itemName), parent.transform);
        go.name = itemName;
        go.SetActive(isActive);
        var ui = go.GetComponent<UIBase>() ?? go.AddComponent<UIBase>();
        Track(itemName, ui);
        return ui;
    }
    public UIBase CreateItem(string itemName, string parentName, bool isActive = true) => CreateItem(itemName, GetGameObject(parentName), isActive);

    /// <summary>An empty item of that name under this UI.</summary>
    public GameObject CreateNewOBJItem(string itemName)
    {
        var go = new GameObject(itemName);
        go.transform.SetParent(transform, false);
        Track(itemName, go.AddComponent<UIBase>());
        return go;
    }

    private void Track(string itemName, UIBase ui)
    {
        if (!items.ContainsKey(itemName)) items[itemName] = new List<UIBase>();
        items[itemName].Add(ui);
    }

    public void DestroyItem(GameObject item, float delayTime = 0)
    {
        foreach (var list in items.Values) list.RemoveAll(i => i.gameObject == item);
        Destroy(item, delayTime);
    }

    public void CleanItem()
    {
        foreach (var ui in items.Values.SelectMany(l => l).ToList()) if (ui != null) Destroy(ui.gameObject);
        items.Clear();
    }

    /// <summary>The index-th live item of that name, counting from 1.</summary>
    public UIBase GetItemByIndex(string itemName, int index) =>
        items.TryGetValue(itemName, out var list) ? list.Where(i => i != null).ElementAtOrDefault(index - 1) : null;

    public Vector2 ScreenToUI(RectTransform rect, Vector2 screenPoint, Camera camera)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, camera, out var local);
        return local;
    }

    public void PlayAvdio(Action callBack) => MonoSingleton<ADEventControl>.Instance.PlayAvdeo(callBack);

    public void TipsShow(string text) => UIManager.Tips(text);

    public void SetGuideMode(string objName, GuideModeType mode) { }
    public GameObject GetGuideFixGameObject(string objName) => GetGameObject(objName);
    public void SetItemGuideMode(string itemName, GuideModeType mode) { }

    /// <summary>itemName is "name[i]": the i-th item of that name, counting from 0.</summary>
    public GameObject GetGuideDynamicCreateItem(string itemName)
    {
        int open = itemName.LastIndexOf('[');
        string name = itemName.Substring(0, open);
        int index = int.Parse(itemName.Substring(open + 1).TrimEnd(']'));
        return items[name].Where(i => i != null).ElementAt(index).gameObject;
    }
    public void ClearGuideModel() { }
}

public class UIWindowBase : UIBase
{
    public UIType m_UIType = UIType.Normal;
    private readonly List<(Enum key, EventHandle handle)> refreshEvents = new List<(Enum, EventHandle)>();

    public virtual void OnInit() { }
    public virtual void OnOpen() { }
    public virtual void OnRefresh() { }
    public virtual void OnClose()
    {
        foreach (var (key, handle) in refreshEvents) GlobalEvent.RemoveEvent(key, handle);
        refreshEvents.Clear();
    }
    public virtual void Liuhai() { }

    /// <summary>The window refreshes when the event is dispatched, until it closes.</summary>
    public void AddEventListener(Enum key)
    {
        EventHandle handle = args => OnRefresh();
        GlobalEvent.AddEvent(key, handle);
        refreshEvents.Add((key, handle));
    }

    public virtual void CloseThisWindow() => UIManager.CloseUIWindow(this);
    public virtual void CloseThisWindow(bool isPlayAnim) => UIManager.CloseUIWindow(this);
    public void CloseThisWindow(InputUIOnClickEvent inputEvent) => CloseThisWindow();
}
