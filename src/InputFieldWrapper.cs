/*
 * An input field that removes UTF-16 surrogate characters from its text on every value change and,
 * when selected, moves the caret to the end.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputFieldWrapper : InputField, ISelectHandler
{
    protected override void Awake()
    {
        base.Awake();
        onValueChanged.AddListener(inputEnd);
    }

    public void inputEnd(string value)
    {
        string input = text;
        input = System.Text.RegularExpressions.Regex.Replace(input, @"\p{Cs}", "");
        text = input;
    }
    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        StartCoroutine(MoveTextEnd_NextFrame());
    }

    System.Collections.IEnumerator MoveTextEnd_NextFrame()
    {
        // Waits for a fixed update so the caret move runs after the base selection handling.
        yield return new WaitForFixedUpdate();
        MoveTextEnd(false);
    }

}
