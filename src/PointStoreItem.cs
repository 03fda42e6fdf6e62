/*
 * Shows a point-purchase row. Price, point amount and icon come from the
 * StoreData<MasterStorePoint> config, and the icon sprite loads asynchronously.
 */
using System.Linq;
using WELVOVEX;
using UnityEngine;
using UnityEngine.UI;

public class PointStoreItem : UIStoreItemBase
{
    [SerializeField] private Text m_txtAmount;
    [SerializeField] private Text m_txtPrice;

    public override void SetData(ItemDataBase data, int index)
    {
        base.SetData(data, index);

        if (btnClick)
        {
            StoreData<MasterStorePoint> itemCasted = (StoreData<MasterStorePoint>)data;

            if (m_txtPrice != null)
            {
                // The price comes from config.Price and gets a yen suffix, so 120 shows as "120円".
                m_txtPrice.text = string.Format("{0}円", itemCasted.config.Price);
            }
            m_txtAmount.text = (itemCasted.config.Point).ToString();
  
            m_imageLoader = new SelectableAssetImageLoader() { onComplete = OnComplete };
            m_imageLoader.Load<Sprite>(itemCasted.config.IconPath);
        }
    }

    public void UpdateQuantity()
    {
        StoreData<MasterItem> itemCasted = (StoreData<MasterItem>)CurrentData;

        UserItem itemQuantity = RuntimeData.user.info.garage.items?.FirstOrDefault(x => x.id == itemCasted.id);

        // ?? 0 handles both a null items list and no entry with a matching id, showing "x0".
        m_txtAmount.text = string.Format("x{0}", itemQuantity?.quantity ?? 0);
    }
   
}
