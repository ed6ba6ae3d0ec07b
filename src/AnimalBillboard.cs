using UnityEngine;

/// <summary>
/// The produce-ready mark over an animal. BillboardView makes one on ChickenBreed and destroys it on
/// CollectEggs; in between it follows the animal on screen, as FarmerBillboard follows a farmer.
/// </summary>
public class AnimalBillboard : MonoBehaviour
{
    private SceneAnimal _attachObj;

    private void Update()
    {
        if (_attachObj != null)
        {
            // The animal's world position in screen pixels, raised 100 pixels above it.
            Vector3 screenPosition = Camera.main.WorldToScreenPoint(_attachObj.transform.position);
            screenPosition.y += 100f;
            transform.position = screenPosition;
        }
    }

    public void SetAttachObj(SceneAnimal animal)
    {
        _attachObj = animal;
    }
}
