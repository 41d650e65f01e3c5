using System.Text.RegularExpressions;
using UnityEngine;

public static class TextAssistant
{
    private static string _baseHighilightColorHexcode = "#FF4D00";

    public static string HighlightNumbersInText(string _text, string _highlightColorHexcode = null)
    {
        if (_highlightColorHexcode == null)
        {
            _highlightColorHexcode = _baseHighilightColorHexcode; // Defualt color to highlight the text
        }

        string highlightedText = Regex.Replace(_text, @"\b\d+\b", match =>
            "<i><color=" + _highlightColorHexcode + ">" + match.Value + "</color></i>"); // Adds italic and color tags around numbers in string

        Debug.Log(highlightedText);
        return highlightedText; // Return the modified string
    }
}
