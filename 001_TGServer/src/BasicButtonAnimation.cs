/*
 * Gives a UI element a pressed look. On pointer down it moves itself, and an optional target, 3
 * units right and 3 down, applies the press material held by MainUI and greys its colour. Pointer
 * up restores the positions, clears the material and resets the colour.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BasicButtonAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform target;

    RectTransform thisRectTransform;
    Vector2 ancherdPos;
    Vector2 targetAncherdPos;
    Color storedColor;
    void Awake()
    {
        thisRectTransform = GetComponent<RectTransform>();

        if (target)
        {
            targetAncherdPos = target.anchoredPosition;
        }

        ancherdPos = thisRectTransform.anchoredPosition;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Positions are read again on every press, so layout changes made after Awake are kept on
        // release.
        ancherdPos = thisRectTransform.anchoredPosition;
        thisRectTransform.anchoredPosition = ancherdPos + new Vector2(3, -3);

        if (target)
        {
            targetAncherdPos = target.anchoredPosition;
            target.anchoredPosition = targetAncherdPos + new Vector2(3, -3);
        }


        // A Graphic must be on the same object.
        var graphic = gameObject.GetComponent<UnityEngine.UI.Graphic>();
        // Release always restores white, not whatever colour the graphic had before the press.
        storedColor = Color.white;
        graphic.material = MonoSingletonBase<MainUI>.instance.BtnPressMatAsset;

        var color = Color.white;
        // Setting every channel to 0.5 turns white into mid grey.
        color.r = color.g = color.b = 0.5f;
        graphic.color = color;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        thisRectTransform.anchoredPosition = ancherdPos;

        if (target)
        {
            target.anchoredPosition = targetAncherdPos;
        }

        var graphic = gameObject.GetComponent<UnityEngine.UI.Graphic>();
        graphic.material = null;
        graphic.color = storedColor;
    }
}
