using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopListingUI : MonoBehaviour
{
    public TextMeshProUGUI weaponName;
    public TextMeshProUGUI price;
    public Image noBuyIndicator;
    public ShopItemSO item;
    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Init()
    {
        weaponName.text = item.itemName;
        price.text = "$"+item.value;

        noBuyIndicator.enabled = item.value > GameManager.instance.FetchLocalPlayerMatchInfo().gold;
    }
    public void Buy()
    {
        GameManager.instance.shopManager.BuyItem(item);
    }
}
