/*
 * An empty DialogBase subclass; all of its behavior comes from DialogBase.
 */
using UnityEngine;
using UnityEngine.UI;

public class AntiAddictionDialog : DialogBase
{
}
