/*
 * Holds the Environment tag name as a constant.
 */
using System;
using UnityEngine;

public class Tags
{
	public const string Environment = "Environment";
}
