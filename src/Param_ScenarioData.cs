/*
 * JsonParamBase subclass holding a character, a command, float arguments and a string argument.
 */
using UnityEngine;

public class Param_ScenarioData : JsonParamBase
{
	public int character;
	public int command;
	public float[] array_args;
	public string args_str;
}
