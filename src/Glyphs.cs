/*
 * Serializable dictionary from controller element identifier names to their sprites.
 */
using System;
using UnityEngine;

[Serializable]
public class Glyphs : SerializableDictionary<string, Sprite>
{

}
