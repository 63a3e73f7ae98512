/*
 * Wraps a string so that text can pass through Loader's typed loads.
 */
using System;
using UnityEngine;

public class TextResource : UnityEngine.Object
{
	public TextResource(string str)
	{
		this.text = str;
	}

	public string text;
}
