/*
 * Fills one shirt store row from a StoreData<MasterStoreShirt>: name, price, a sprite loaded
 * asynchronously, and whether the shirt is owned. Ownership is checked against the garage's
 * avatarId list. CheckAvailable combines the point check with HaveInBag. SetImageSize is a
 * separate call that shrinks the image.
 */
using System.Linq;
using WELVOVEX;
using UnityEngine;
using UnityEngine.UI;

public class ShirtItemStore : UIStoreItemBase
{
    [SerializeField] private Text m_txtName;
    [SerializeField] private RectTransform itemImage;

    public override void SetData(ItemDataBase data, int index)
    {
        base.SetData(data, index);

        if (btnClick)
        {
            StoreData<MasterStoreShirt> itemCasted = (StoreData<MasterStoreShirt>)data;

            if (m_txtName != null)
            {
                m_txtName.text = itemCasted.name;
            }

            if (isStore && price != null)
            {
                price.text = itemCasted.price.ToString("N0");
            }

            m_imageLoader = new SelectableAssetImageLoader() { onComplete = OnComplete };
            m_imageLoader.Load<Sprite>(itemCasted.config.ImgPath);

            if (btnBuy == null)
            {
                return;
            }

            // This call sets buy interactivity from points, then the bought state for store rows.
            CheckAvailable(itemCasted.price);

            Debug.Log($"ABC {itemCasted.id} {itemCasted.name} " + RuntimeData.user.info.garage.avatarId.Contains(itemCasted.id).ToString());

            // Owned shirts hide the buy button and show the bought marker whatever isStore is.
            if (RuntimeData.user.info.garage.avatarId.Contains(itemCasted.id))
            {
                btnBuy.gameObject.SetActive(false); // hide button
                bought.SetActive(true); // show
            }
        }
    }

    public override void CheckAvailable(int price)
    {
        base.CheckAvailable(price);

        StoreData<MasterStoreShirt> itemCasted = (StoreData<MasterStoreShirt>)CurrentData;

        var isBought = RuntimeData.user.info.garage.avatarId.Contains(itemCasted.id);

        HaveInBag(isBought);
    }

    /// <summary>
    /// The scale change is uniform, 70 percent on each axis, and is skipped when itemImage is
    /// unassigned.
    /// </summary>
    public void SetImageSize()
    {
        if (itemImage)
        {
            itemImage.localScale = new Vector3(0.7f,0.7f, 0.7f);
        }
    }
}
