/*
 * Formats typed digits into the pattern (ddd) ddd-dddd by appending each digit, with its
 * punctuation, to the end of text. Non-digits return (char)0 and leave text alone.
 */
using UnityEngine;
using System;

namespace TMPro
{
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {

        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            if (ch < '0' || ch > '9')
                return (char)0;

            // The loop sets pos at every step but appends only when i equals the old length, so
            // the result is that of the last case reached; the incoming pos is ignored.
            int oldTextLength = text.Length;

            for (int i = 0; i < oldTextLength + 1; i++)
            {
                switch (i)
                {
                    // Each case appends to a text of exactly i characters and leaves pos at the
                    // new length. Typing 5 ten times from empty gives lengths 2, 3, 6, 7, 8, 10,
                    // 11, 12, 13 and 14, ending at (555) 555-5555; cases 1, 4, 5 and 9 cover
                    // lengths that typing alone does not reach.
                    case 0:
                        if (i == oldTextLength)
                            text = "(" + ch;
                        pos = 2;
                        break;
                    case 1:
                        if (i == oldTextLength)
                            text += ch;
                        pos = 2;
                        break;
                    case 2:
                        if (i == oldTextLength)
                            text += ch;
                        pos = 3;
                        break;
                    case 3:
                        if (i == oldTextLength)
                            text += ch + ") ";
                        pos = 6;
                        break;
                    case 4:
                        if (i == oldTextLength)
                            text += ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        if (i == oldTextLength)
                            text += " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        if (i == oldTextLength)
                            text += ch;
                        pos = 7;
                        break;
                    case 7:
                        if (i == oldTextLength)
                            text += ch;
                        pos = 8;
                        break;
                    case 8:
                        if (i == oldTextLength)
                            text += ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == oldTextLength)
                            text += "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        if (i == oldTextLength)
                            text += ch;
                        pos = 11;
                        break;
                    case 11:
                        if (i == oldTextLength)
                            text += ch;
                        pos = 12;
                        break;
                    case 12:
                        if (i == oldTextLength)
                            text += ch;
                        pos = 13;
                        break;
                    case 13:
                        if (i == oldTextLength)
                            text += ch;
                        pos = 14;
                        break;
                }
            }

            // At 14 or more characters no case appends, yet pos ends at 14 and the digit is still
            // returned.
            return ch;
        }
    }
}
