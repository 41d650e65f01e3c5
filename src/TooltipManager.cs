using TMPro;
using UnityEngine;

public class TooltipManager : MonoBehaviour
{
    [Header("---Tool Tip Variables---")]

    public static TooltipManager Instance; // This script's instance - Allows things from other scripts to access it
    public TextMeshProUGUI titleText; // References to tooltip parts so they can be set
    public TextMeshProUGUI descriptionText; // References to tooltip parts so they can be set
    Canvas canvas;
    RectTransform tooltipTransform;

    string highlightColorHexcode = "#0000FF";

    void Awake()
    {
        tooltipTransform = GetComponent<RectTransform>();

        if (Instance == null) //Creates singleton instance
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject); //Destroys dupes
        }
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        canvas = GetComponentInParent<Canvas>();

        gameObject.SetActive(false); //Start as inactive
    }

    // Update is called once per frame
    void Update()
    {
        LocalizeToMousePosition(); //Follows cursor from inherited hovering UI 
    }

    public void TurnOnToolTip(string title, string description)
    {
        titleText.text = TextAssistant.HighlightNumbersInText(title, highlightColorHexcode);
        descriptionText.text = TextAssistant.HighlightNumbersInText(description, highlightColorHexcode);

        LocalizeToMousePosition();

        transform.SetAsLastSibling(); //Places tooltip on top of everything in canvas
        gameObject.SetActive(true);
    }

    public void TurnOffToolTip()
    {
        gameObject.SetActive(false);
    }

    void LocalizeToMousePosition()
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, canvas.worldCamera, out Vector2 localMousePos); //Converts mouse's screen position to a position local to the canvas
        localMousePos.x += 20f; //Offsets tool tip by 20

        tooltipTransform.anchoredPosition = localMousePos; //Moves tooltip to mouse position
    }
}
