// Stand-in for the Unity engine (UnityEngine.EventSystems): the pointer handlers that Host.Click calls.
namespace UnityEngine.EventSystems;

public interface IEventSystemHandler { }
public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

/// <summary>A pointer press as the handlers receive it.</summary>
public class PointerEventData
{
    public PointerEventData(EventSystem eventSystem) { }
    public Vector2 position { get; set; }
}

/// <summary>The scene's event system; the pointer is over a UI object while the host clicks one.</summary>
public class EventSystem : MonoBehaviour
{
    public static EventSystem current { get; set; }

    void OnEnable() => current = this;
    void OnDisable() { if (current == this) current = null; }
    public bool IsPointerOverGameObject() => Engine.overUI;
}
