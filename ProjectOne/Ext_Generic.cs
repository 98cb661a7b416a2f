 /*
  * Extension helpers for XNA rectangles, colors, angles and strings. Vertices lists a rectangle's
  * corners from top-left through top-right and bottom-right to bottom-left, and Edges joins
  * consecutive corners into four Segments, closing back at the first corner. The angle helpers
  * first reduce radians into the range 0 to 2π, so inputs may be any number of turns. SplitExt
  * splits text but ignores separators between paired excluder characters.
  */
 using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using ProjectOne;


public static class Ext_Generic
{
    public static List<Segment> Edges(this Rectangle rect)
    {
        List<Segment> result = new List<Segment>();

        List<Vector2> points = rect.Vertices();

        result.Add(new Segment(points[0], points[1]));
        result.Add(new Segment(points[1], points[2]));
        result.Add(new Segment(points[2], points[3]));
        result.Add(new Segment(points[3], points[0]));
        return result;
    }
    public static Color toColor(this RPG.MyColor original)
    {
        // Scales each 0-255 channel down to the 0-1 range of the float constructor.
        return new Color(original.red / 255f, original.green / 255f, original.blue / 255f, original.alpha / 255f);
    }

    public static List<RPG.Skill> Remove(this List<RPG.Skill> a, List<RPG.Skill> b)
    {
        // Works on a copy; List.Remove drops only the first equal skill for each entry of b, so
        // duplicates in a survive unless b repeats them.
        List<RPG.Skill> result = new List<RPG.Skill>(a);
        foreach (RPG.Skill s in b)
        { result.Remove(s); }
        return result;
    }

    public static List<Game_Battler> uniq(this List<Game_Battler> a)
    {
        // Keeps the first occurrence of each battler in its original order.
        List<Game_Battler> result = new List<Game_Battler>();
        foreach (Game_Battler b in a)
        {
            if (!result.Contains(b))
                result.Add(b);
        }
        return result;
    }


    public static byte[] ToByteArray(this string str)
    {
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        return encoding.GetBytes(str);
    }

    public static bool is_pow2(this int value)
    {
        // True when log2 of value has no fractional part: 8 gives 3 and true, 6 gives about 2.58
        // and false; zero or negative input gives a non-finite result and false.
        return Math.Log(value, 2) % 1 == 0;
    }


    public static string pluralize(this string value, int count)
    {
        // Only English adds an "s", only for counts above 1, and never to a word already ending in
        // "s": ("potion", 2) gives "potions", ("potion", 1) stays "potion".
        return Vocab.language_abbrev == "ENG" && count > 1 ? (value.EndsWith("s") ? value : value + "s") : value;
    }
    public static int abs(this int value)
    {
        return Math.Abs(value);
    }
    public static float abs(this float value)
    {
        return Math.Abs(value);
    }
    public static int round(this double value)
    {
        return (int)Math.Round(value);
    }
    public static bool empty(this String s)
    {
        return ((s == null) || (s.Length == 0));
    }

    public static bool IsBetween(this float value, float minAngle, float maxAngle)
    {
        // The order check happens before wrapping, so minAngle must be numerically less than
        // maxAngle.
        if (minAngle >= maxAngle)
            throw new Exception();

        value %= MathHelper.TwoPi;
        if (value < 0)
            value += MathHelper.TwoPi;

        minAngle %= MathHelper.TwoPi;
        if (minAngle < 0)
            minAngle += MathHelper.TwoPi;

        maxAngle %= MathHelper.TwoPi;
        if (maxAngle < 0)
            maxAngle += MathHelper.TwoPi;

        // A range that wraps past zero goes to the else branch. Example: min 3π/2 and max 5π/2
        // wrap to 3π/2 and π/2, so 0.1 counts as inside. Ends are excluded in the first branch but
        // included in the wrapped one.
        if (minAngle < maxAngle)
            return value < maxAngle && value > minAngle;
        else
            return !(value > maxAngle && value < minAngle);
    }

    public static float SubtractAngle(this float value, float angle)
    {
        value %= MathHelper.TwoPi;
        if (value < 0)
            value += MathHelper.TwoPi;

        angle %= MathHelper.TwoPi;
        if (angle < 0)
            angle += MathHelper.TwoPi;

        // Folds the signed difference into the range -π to π. Example: value 0.1 and angle 2π-0.1
        // give 0.2-2π, which is below -π, so 2π is added and 0.2 is returned.
        float result = value - angle;
        if (result > MathHelper.Pi)
            result -= MathHelper.TwoPi;

        if (result < -MathHelper.Pi)
            result += MathHelper.TwoPi;

        return result;
    }


    public static int Area(this Rectangle rect)
    {
        return rect.Width * rect.Height;
    }

    public static float WrapAngle(this float angle)
    {
        // The % operator keeps the sign of the dividend, so the remainder lies strictly between
        // -2π and 2π and a single full-turn shift brings it within π of zero: 3π/2 becomes -π/2.
        angle %= MathHelper.TwoPi;

        if (Math.Abs(angle) > MathHelper.Pi)
            angle -= Math.Sign(angle) * MathHelper.TwoPi;

        return angle;
    }
    /// <summary>
    /// Parse a string to a color - works from string "{255,255,255,255}"
    /// </summary>
    /// <param name="color"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static Color Parse(this Color color, string value)
    {
        // Color is a struct passed by value, so the caller's color is untouched and only the
        // returned copy holds the result. The first character of the first field and every "}" in
        // the last field are stripped; fewer than four fields throws IndexOutOfRangeException.
        string[] values = value.Split(new char[] { ',' });
        color.R = Byte.Parse(values[0].Remove(0, 1));
        color.G = Byte.Parse(values[1]);
        color.B = Byte.Parse(values[2]);
        color.A = Byte.Parse(values[3].Replace("}", ""));
        return color;
    }
    /// <summary>
    /// Multiplies color by its own alpha then sets new alpha before its return
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static Color preMultiplied(this Color color)
    {
        // ToVector3 gives channels in 0-1. Example: (200, 100, 0, 128) is scaled by about 0.502,
        // giving roughly (100, 50, 0) with alpha still 128.
        Vector3 multiplied = color.ToVector3() * (color.A / 255f);

        Color newColor = new Color(multiplied);
        newColor.A = color.A;

        return newColor;
    }
    /// <summary>
    /// Multiplies color by new alpha (overwritten) then sets new alpha 
    /// </summary>
    /// <param name="color"></param>
    /// <param name="A"></param>
    /// <returns></returns>
    public static Color preMultiplied(this Color color, byte A)
    {
        // The given A replaces the color's own alpha both in the scaling and in the result.
        Vector3 multiplied = color.ToVector3() * (A / 255f);

        Color newColor = new Color(multiplied);
        newColor.A = A;

        return newColor;
    }




    public static List<Vector2> Vertices(this Rectangle rect)
    {
        return new List<Vector2>()
        {
            new Vector2(rect.Left,  rect.Top),
            new Vector2(rect.Right, rect.Top),
            new Vector2(rect.Right, rect.Bottom),
            new Vector2(rect.Left,  rect.Bottom)
        };
    }
    public static string MyReplace(this string originale, string oldValue, string newValue)
    {
        return originale.Replace(oldValue, newValue);
    }
    /// <summary>
    /// Reverse a string
    /// </summary>
    /// <param name="originale"></param>
    /// <returns></returns>
    public static String Reverse(this string originale)
    {
        char[] temporanea = originale.ToCharArray();
        for (int i = 0; i < originale.Length; i++)
        {
            temporanea[i] = originale[originale.Length - 1 - i];
        }

        return new string(temporanea);
    }    
    
    public static Vector2 Offset(this Vector2 vec, float x, float y)
    {
        // Vector2 is a struct, so the caller's vector is unchanged and the moved copy is returned.
        vec.X += x;
        vec.Y += y;
        return vec;
    }

    /// <summary>
    /// Split a string using a separator and using also an 'excluder' char.
    /// It will not split a text between excluder chars
    /// </summary>
    /// <param name="text"></param>
    /// <param name="separator"></param>
    /// <param name="split_excluder"></param>
    /// <returns></returns>
    public static string[] SplitExt(this string text, char separator, char split_excluder, StringSplitOptions options)
    {
        List<string> result = new List<string>();
        char[] chars = text.ToArray();
        // space is true outside excluder pairs; each excluder flips it and is itself left out of
        // the output. Example: a,"b,c",d with ',' and '"' gives a, b,c and d.
        bool space = true;
        result.Add("");
        int i;
        for (i = 0; i < chars.Length; i++)
        {
            if (chars[i] == separator && space == true)
            {
                result.Add("");
                continue;
            }
            if (chars[i] == split_excluder)
            {
                space = !space;
                continue;
            }
            result[result.Count - 1] += chars[i];
        }
        // Only RemoveEmptyEntries changes the result; empty text otherwise yields one empty
        // string, and i-- rechecks the slot that RemoveAt shifted down.
        if (options == StringSplitOptions.RemoveEmptyEntries)
        {
            for (i = 0; i < result.Count; i++)
            {
                if (result[i].Length == 0)
                {
                    result.RemoveAt(i);
                    i--;
                }
            }
        }
        return result.ToArray();
    }
}
