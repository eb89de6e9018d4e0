using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// On-screen stick: the dragging pointer's offset from the stick's centre, clamped per axis to
/// movementRange pixels, drives the "Horizontal" and "Vertical" axes in -1..1.
/// </summary>
public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    /// <summary>
    /// The pointer dragging the stick, or -1; PlayerController skips that touch for looking.
    /// </summary>
    public int dragTouchId = -1;

    [SerializeField] private float movementRange = 100f;

    private void OnDisable()
    {
        // A stick hidden mid-drag gets no pointer up, so it lets go here.
        Release();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A second finger on the stick is ignored until the first lets go.
        if (dragTouchId != -1) return;

        dragTouchId = eventData.pointerId;
        UpdateAxes(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId != dragTouchId) return;

        UpdateAxes(eventData.position);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.pointerId != dragTouchId) return;

        Release();
    }

    private void UpdateAxes(Vector2 position)
    {
        float x = Mathf.Clamp(position.x - transform.position.x, -movementRange, movementRange) / movementRange;
        float y = Mathf.Clamp(position.y - transform.position.y, -movementRange, movementRange) / movementRange;
        CrossPlatformInputManager.SetAxis("Horizontal", x);
        CrossPlatformInputManager.SetAxis("Vertical", y);
    }

    private void Release()
    {
        dragTouchId = -1;
        CrossPlatformInputManager.SetAxis("Horizontal", 0f);
        CrossPlatformInputManager.SetAxis("Vertical", 0f);
    }
}
