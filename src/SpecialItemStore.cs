/*
 * Fills a special-item row from a StoreData<MasterItem>: name, plain price, the quantity the user
 * owns, and an icon loaded asynchronously. UpdateQuantity re-reads the garage so only the quantity
 * text is refreshed after it changes.
 */
using System.Linq;
using WELVOVEX;
using UnityEngine;
using UnityEngine.UI;

public class SpecialItemStore : UIStoreItemBase
{
    [SerializeField] private Text m_txtName;
    [SerializeField] private Text m_txtAmount;
    [SerializeField] private Text m_txtPrice;

    public override void SetData(ItemDataBase data, int index)
    {
        base.SetData(data, index);

        if (btnClick)
        {
            StoreData<MasterItem> itemCasted = (StoreData<MasterItem>)data;

            m_txtName.text = itemCasted.name;
            if(m_txtPrice != null)
            {
                m_txtPrice.text = itemCasted.price.ToString();
            }

            // The quantity is the first garage item with a matching id. A null items list or no
            // match shows "x0".
            UserItem itemQuantity = RuntimeData.user.info.garage.items?.FirstOrDefault(x => x.id == itemCasted.id);

            m_txtAmount.text = string.Format("x{0}",itemQuantity?.quantity ?? 0);
            m_imageLoader = new SelectableAssetImageLoader() { onComplete = OnComplete };
            
            m_imageLoader.Load<Sprite>(itemCasted.config.IconPath);
        }
    }

    /// <summary>
    /// Uses CurrentData, so it needs SetData to have run first.
    /// </summary>
    public void UpdateQuantity()
    {
        StoreData<MasterItem> itemCasted = (StoreData<MasterItem>)CurrentData;

        UserItem itemQuantity = RuntimeData.user.info.garage.items?.FirstOrDefault(x => x.id == itemCasted.id);

        m_txtAmount.text = string.Format("x{0}", itemQuantity?.quantity ?? 0);
    }
}
