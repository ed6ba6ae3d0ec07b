/*
 * Declares a dialog type that adds nothing beyond what DialogBase provides.
 */
using UnityEngine;

public class AgeTipDialog : DialogBase
{
}
