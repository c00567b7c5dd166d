using UnityEngine;
using System.Globalization;

public static class Utility
{
    /// <summary>
    /// Reads back what Vector3.ToString wrote, such as "(1.5, 1, -2)".
    /// </summary>
    public static Vector3 StringToVector3(string vector)
    {
        string[] parts = vector.Trim('(', ')').Split(',');
        return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture),
            float.Parse(parts[2], CultureInfo.InvariantCulture));
    }
}
