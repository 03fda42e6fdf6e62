/*
 * Fills one helmet store row from a StoreData<MasterStoreHelmet>: name, price, a sprite loaded
 * asynchronously, and whether the helmet is owned. CheckAvailable first sets the buy button by
 * point balance. It then lets HaveInBag switch between buy and bought, based on the user's helmet
 * ids.
 */
using System.Linq;
using WELVOVEX;
using UnityEngine;
using UnityEngine.UI;

public class HelmetItemStore : UIStoreItemBase
{
    [SerializeField] private Text m_txtName;

    public override void SetData(ItemDataBase data, int index)
    {
        base.SetData(data, index);

        if (btnClick)
        {
            StoreData<MasterStoreHelmet> itemCasted = (StoreData<MasterStoreHelmet>)data;

            // m_txtName, and price on store rows, are used here with no null check, so both must
            // be assigned in the prefab.
            m_txtName.text = itemCasted.name;
            if (isStore)
            {
                price.text = itemCasted.price.ToString("N0");
            }
          
            m_imageLoader = new SelectableAssetImageLoader() { onComplete = OnComplete };
            m_imageLoader.Load<Sprite>(itemCasted.config.ImgPath);

            if (btnBuy == null)
            {
                return;
            }
           
            // The buy button must exist before this call, which is why it follows the early return
            // on a missing btnBuy.
            CheckAvailable(itemCasted.price);

            Debug.Log($"ABC {itemCasted.id} {itemCasted.name} " + RuntimeData.user.info.garage.helmetId.Contains(itemCasted.id).ToString());
            
            // Owned helmets hide the buy button even when isStore is false.
            if (RuntimeData.user.info.garage.helmetId.Contains(itemCasted.id))
            {
                btnBuy.gameObject.SetActive(false); // hide button
                bought.SetActive(true); // show
            }
        }
    }

    public override void CheckAvailable(int price)
    {
        base.CheckAvailable(price);

        StoreData<MasterStoreHelmet> itemCasted = (StoreData<MasterStoreHelmet>)CurrentData;

        var isBought = RuntimeData.user.info.garage.helmetId.Contains(itemCasted.id);

        HaveInBag(isBought);
    }
}
