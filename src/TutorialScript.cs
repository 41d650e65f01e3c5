using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class TutorialScript : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Button tutorialButton;
    [SerializeField] private RawImage tutorialImage;

    [SerializeField] private List<Texture> tutorialSlides = new List<Texture>();
    int slideIndex = 0;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        tutorialButton.onClick.AddListener(OnTutorialButtonClicked);

        tutorialImage.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            tutorialImage.gameObject.SetActive(false);
        }
    }

    void OnTutorialButtonClicked()
    {
        slideIndex = 0; // Reset slideIndex
        tutorialImage.gameObject.SetActive(true);

        tutorialImage.texture = tutorialSlides[slideIndex];
    }

    public void OnPointerClick(PointerEventData eventData) //Advances to the next slide
    {
        slideIndex = slideIndex + 1;

        if ((slideIndex) == tutorialSlides.Count)
        {
            gameObject.SetActive(false);
            return;
        }

        tutorialImage.texture = tutorialSlides[slideIndex];
    }
}
