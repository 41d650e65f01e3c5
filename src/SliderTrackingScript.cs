using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SliderTrackingScript : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private Slider slider;
    private bool isDragging = false;

    public bool IsDragging
    {
        get { return isDragging; }
        set { isDragging = value; }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isDragging = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDragging = false;
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        if (slider == null)
        {
            Debug.LogWarning("Slider has not been assigned in slider script");
        }    
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
