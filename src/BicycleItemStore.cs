/*
 * Fills one bicycle store row from a StoreData<MasterStoreBicycle>: name, price, an asynchronously
 * loaded sprite, and the buy or bought state. SetData does this only when the base row has a click
 * button. CheckAvailable adds an ownership check, via the bicycle id in the user's garage, on top
 * of the base affordability check.
 */
using System.Linq;
using WELVOVEX;
using UnityEngine;
using UnityEngine.UI;

public class BicycleItemStore : UIStoreItemBase
{
    [SerializeField] private Text m_txtName;

    public override void SetData(ItemDataBase data, int index)
    {
        base.SetData(data, index);

        if (btnClick)
        {
            StoreData<MasterStoreBicycle> itemCasted = (StoreData<MasterStoreBicycle>)data;
            if (m_txtName != null)
            {
                m_txtName.text = itemCasted.name;
            }

            if (isStore && price != null)
            {
                // N0 adds digit grouping with no decimals, so 12000 shows as "12,000" under a
                // culture that groups with commas.
                price.text = itemCasted.price.ToString("N0");
            }

            m_imageLoader = new SelectableAssetImageLoader() { onComplete = OnComplete };
            m_imageLoader.Load<Sprite>(itemCasted.config.ImgPath);

            if (btnBuy == null)
            {
                return;
            }

            CheckAvailable(itemCasted.price);

            // HaveInBag only acts on store rows, but this block hides the buy button for any owned
            // bicycle.
            if (RuntimeData.user.info.garage.bicycleId.Contains(itemCasted.id))
            {
                btnBuy.gameObject.SetActive(false); // hide button
                bought.SetActive(true); // show
            }
        }
    }

    public override void CheckAvailable(int price)
    {
        base.CheckAvailable(price);
        
        StoreData<MasterStoreBicycle> itemCasted = (StoreData<MasterStoreBicycle>)CurrentData;

        var isBought = RuntimeData.user.info.garage.bicycleId.Contains(itemCasted.id);

        HaveInBag(isBought);
    }
}
