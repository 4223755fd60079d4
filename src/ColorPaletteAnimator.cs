using System.Collections.Generic;
using Serializables;
using UnityEngine;

/// <summary>
/// Colour palettes by row. Row 0 holds the base colour at [0] and one colour per emotion at
/// GameManager.GetEmotionIndex (1 JOY, 2 ANGER, 3 SAD, 4 FEAR); rows 0 and 1 give hit effect
/// colours, rows 0 to 2 the max, mid and min bar colours.
/// </summary>
public class ColorPaletteAnimator : MonoBehaviour
{
    public List<SerialList<Color>> palettes = new List<SerialList<Color>>();

    /// <summary>
    /// The palette selected by SetCurrentPalette (the emotion index of its owner).
    /// </summary>
    public int currentPalette;

    public void SetCurrentPalette(int index)
    {
        currentPalette = index;
    }

    /// <summary>
    /// The colours of one row, or null when there is no such row.
    /// </summary>
    public List<Color> GetFullPalette(int index)
    {
        if (index < 0 || index >= palettes.Count || palettes[index] == null)
        {
            return null;
        }
        return palettes[index].items;
    }
}
