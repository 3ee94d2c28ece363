/*
 * Formats digits into the pattern (XXX) XXX-XXXX as they are typed and rejects any other character
 * by returning char 0. Validate chooses the edit from the current text length. It inserts the
 * parentheses, space and hyphen itself and sets the caret past the result.
 */
using System;
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// Custom implementation of the Phone Number validator
    /// </summary>
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            // Digit input
            if (ch < '0' || ch > '9')
                return (char)0;

            // The loop runs through cases 0 up to the current length. Only the case equal to the
            // length appends, but every case sets pos, so the last one sets the caret. For
            // example, empty text and '5' give "(5" with pos 2, and the third digit also adds ")
            // ", giving length 6 and pos 6.
            int nextIndex = text.Length;
            for (int i = 0; i < nextIndex + 1; i++)
            {
                switch (i)
                {
                    case 0:
                        if (i == nextIndex) { text = "(" + ch.ToString(); } 
                        pos = 2; 
                        break;
                    case 1:
                        if (i == nextIndex) { text += ch.ToString(); }
                        pos = 2; 
                        break;
                    case 2:
                        if (i == nextIndex) { text += ch.ToString();}
                        pos = 3;
                        break;
                    case 3:
                        if (i == nextIndex) { text += ch.ToString() + ") ";}
                        pos = 6; 
                        break;
                    case 4:
                        // Text that stops just before a separator, such as "(512", gets ") "
                        // before the digit, giving "(512) 3" with pos 7.
                        if (i == nextIndex) { text += ") "+ch.ToString(); }
                        pos = 7; 
                        break;
                    case 5:
                        if (i == nextIndex) { text += " " + ch.ToString();}
                        pos = 7;
                        break;
                    case 6:
                        if (i == nextIndex) { text += ch.ToString();}
                        pos = 7;
                        break;
                    case 7:
                        if (i == nextIndex) { text += ch.ToString();}
                        pos = 8; 
                        break;
                    case 8:
                        // The last digit of the middle group also adds the hyphen, which makes the
                        // length 10 and pos 10.
                        if (i == nextIndex) { text += ch.ToString() + "-"; } 
                        pos = 10;
                        break;
                    case 9:
                        if (i == nextIndex) { text += "-" + ch.ToString(); } 
                        pos = 11; 
                        break;
                    case 10:
                        if (i == nextIndex) { text += ch.ToString(); }
                        pos = 11; 
                        break;
                    case 11:
                        if (i == nextIndex) { text += ch.ToString(); } 
                        pos = 12; 
                        break;
                    case 12:
                        if (i == nextIndex) { text += (ch.ToString()); }
                        pos = 13; 
                        break;
                    case 13:
                        if (i == nextIndex) { text += (ch.ToString());}
                        pos = 14;
                        break;
                    // At 14 characters, the full pattern, no case matches the length. Nothing is
                    // appended, pos stays 14 from case 13, and ch is still returned.
                    default:
                        break;
                }
            }
            return ch;
        }       
    }
}
