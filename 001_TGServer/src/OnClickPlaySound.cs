/*
 * When this UI object is clicked, SoundManager plays sound effect ClickAudID with a second
 * argument of 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnClickPlaySound : MonoBehaviour, IPointerClickHandler
{
    public int ClickAudID;

    public void OnPointerClick(PointerEventData eventData)
    {
        SoundManager.Instance.PlaySFX(ClickAudID, 1);       
    }
}
