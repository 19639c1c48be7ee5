/*
 * Hooks a character filter onto the sibling UIInput at Start that refuses surrogates, control
 * codes and any character that would push the weighted text width past maxWidth.
 */
using UnityEngine;

public class InputValidator : MonoBehaviour
{
    public int maxWidth;

    public void Start()
    {
        GetComponent<UIInput>().onValidate = Validate;
    }
    
    public char Validate(string text, int charIndex, char nextChar)
    {
        // サロゲート文字とコントロールの禁止
        if((0xD800 <= nextChar && nextChar <= 0xDFFF) || (0x00 <= nextChar && nextChar <= 0x1F))
        {
            return '\0';
        }
 
        if(maxWidth > 0)
        {
            int width = 0;
            string checkingText = text + nextChar;
            foreach(var chr in checkingText)
            {
                if (' ' <= chr && chr <= 0x24F)
                {
                    width += 10;
                }
                else if (0x250 <= chr && chr <= 0x10FF)
                {
                    width += 15;
                }
                else if (0xFF61 <= chr && chr <= 0xFF9F)
                {
                    width += 10;
                }
                else
                {
                    width += 20;
                }
            }
 
            // Weights are 10, 15 or 20 per character and maxWidth counts 20-unit cells: with
            // maxWidth 3 the limit is 60, so six Latin letters pass and a seventh is refused.
            if (width > maxWidth * 20)
            {
                return '\0';
            }
        }
 
        return nextChar;
    }
}
