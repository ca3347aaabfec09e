/*
 * Property attribute storing the key string given at construction.
 */
using UnityEngine;

public class SaveAttribute : PropertyAttribute {

	public string key;
	public SaveAttribute(string Key) {
		key = Key;
	}
}
