/*
 * Plays UI sounds through a SoundManager found once in Awake: an enter sound each time the pointer
 * arrives, and a click sound only while the pointer is still over the element.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonHoverSoundScript : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    private bool isHovered;
    private SoundManager soundManager;

    void Awake()
    {
        soundManager = FindFirstObjectByType<SoundManager>();
    }

    void Start()
    {
        if (soundManager == null)
        {
            Debug.LogWarning("soundManager could not be found");
        }
    }

    void Update()
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // isHovered is set on enter and cleared on exit, so a click outside that window stays
        // silent.
        if (isHovered)
        {
            soundManager.PlaySound("ButtonClick", PlaySource.UI);
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
        soundManager.PlaySound("ButtonEnter", PlaySource.UI);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
    }
}
