/*
 * Glyph set for one controller type, matched by guid, mapping element names to sprites.
 */
using UnityEngine;
using System;

[CreateAssetMenu(menuName = "FallOfLight/UI/ControllerGlyps")]
[Serializable]
public class ControllerGlyphs : ScriptableObject
{
    public string guid;

    [HideInInspector]
    public Glyphs glyphs = new Glyphs();

}
