/*
 * One line of a cinematic: the speaker's name text id, their portrait, which side it appears on,
 * and the dialogue text id.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogueData
{
	public string prettyName;
	public Sprite portraitImage;
    public LeftRight portraitSide;
    public string dialogue;
}
