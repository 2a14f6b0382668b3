/*
 * Lets UI buttons switch two purchase-testing flags on the scene's IAP_Controller: faked purchases
 * and purchases sent twice. Each toggle looks the controller up once to read and again to write.
 */
using UnityEngine;
using Code.IAP;
using Assets.Code.Auxiliary;

namespace Code.Store
{
    public class FakePurchaseButton : MonoBehaviour
    {
        public void ToggleFakeProduct()
        {
            Assets.Code.Auxiliary.Object_Mapper.FindObjectOfType<IAP_Controller>().sendFakePurchase = !(Assets.Code.Auxiliary.Object_Mapper.FindObjectOfType<IAP_Controller>().sendFakePurchase);
        }

        public void TogglePurchaseTwiceProduct()
        {
            Assets.Code.Auxiliary.Object_Mapper.FindObjectOfType<IAP_Controller>().sendSamePurchaseTwice = !(Assets.Code.Auxiliary.Object_Mapper.FindObjectOfType<IAP_Controller>().sendSamePurchaseTwice);
        }
    }

}
