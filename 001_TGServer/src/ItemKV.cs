/*
 * One keyed entry with text, integer, float and count slots.
 */
using System;

[Serializable]
public class ItemKV
{
	public string id;

	public string type;

	public string value;

	public int valueInt;

	public float valueFloat;

	public long count;
}
