/*
 * A dialog with no behaviour of its own; everything comes from DialogBase.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameAgreementDialog : DialogBase
{

}
