/*
 * A DialogBase with one serialized image field and no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrivacyAgreementDialog : DialogBase
{
    [SerializeField] Image ImgPrivacyAgreement;
}
