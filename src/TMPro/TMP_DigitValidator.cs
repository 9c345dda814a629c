/*
 * Accepts only ASCII digits, advancing pos by one for each; any other character returns (char)0
 * and leaves text and pos unchanged.
 */
using UnityEngine;
using System;

namespace TMPro
{
    [Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                pos += 1;
                return ch;
            }

            return (char)0;
        }
    }
}
