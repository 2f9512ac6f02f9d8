/*
 * One entry in the decoration selector panel. Setup shows the item's sprite, plus a second layer
 * if there is one, and picks one of three states: active (offers removal), owned (offers
 * placement) or for sale. A sale is priced in buttons when buttonPrice is above zero and in coins
 * otherwise. ButtonPressed acts on the same state through DecorationManager.instance. Each action
 * ends with OpenDecorationLocation, which destroys and rebuilds every entry, so this entry is
 * replaced rather than updated.
 */
using Lorlara;
using UnityEngine;

using UnityEngine.UI;

public class DecorationUI : MonoBehaviour
{

    [SerializeField]
    Text nameUi;

    [SerializeField]
    Text centeredText;
    [SerializeField]
    Text leftText;
    [SerializeField]
    Text rightText;



    [SerializeField]
    Image spriteUI;

    [SerializeField]
    Image spriteUISecondLayer;

    [SerializeField]
    Image coinButton;
    [SerializeField]
    Image buttonsButton;

    [SerializeField]
    Button button;

    [SerializeField]
    Sprite notOwnedSprite;
    [SerializeField]
    Sprite ownedSprite;
    [SerializeField]
    Sprite activeSprite;


    DecorationManager.Decoration dec;
    int locationId;
    public void Setup(DecorationManager.Decoration decoration, int locationId)
    {
        nameUi.text = decoration.name;
        spriteUI.sprite = decoration.worldObject.GetComponent<SpriteRenderer>().sprite;
        // The second-layer image is shown only when the world object has exactly one child.
        if(decoration.worldObject.transform.childCount == 1)
        {
            spriteUISecondLayer.gameObject.SetActive(true);
            spriteUISecondLayer.sprite = decoration.worldObject.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;
        }

        if (decoration.active)
        {
            button.GetComponent<Image>().sprite = activeSprite;
            centeredText.text = "REMOVE";
            leftText.text = string.Empty;
            rightText.text = string.Empty;
            coinButton.gameObject.SetActive(false);
            buttonsButton.gameObject.SetActive(false);
        }
        else if (decoration.owned)
        {
            button.GetComponent<Image>().sprite = ownedSprite;
            centeredText.text = "PLACE";
            leftText.text = string.Empty;
            rightText.text = string.Empty;
            coinButton.gameObject.SetActive(false);
            buttonsButton.gameObject.SetActive(false);
        }
        else
        {
            centeredText.text = string.Empty;
            leftText.text = "PURCHASE";

            // A positive button price takes precedence. With coinPrice 100 and buttonPrice 5, the
            // entry shows 5 with the buttons icon and ignores the coin price.
            if (decoration.buttonPrice <= 0)
            {
                rightText.text = NumberDisplay.GetDisplay(decoration.coinPrice, true);
                coinButton.gameObject.SetActive(true);
                buttonsButton.gameObject.SetActive(false);
            }
            else
            {
                rightText.text = NumberDisplay.GetDisplay(decoration.buttonPrice, true);
                buttonsButton.gameObject.SetActive(true);
                coinButton.gameObject.SetActive(false);
            }

            button.GetComponent<Image>().sprite = notOwnedSprite;
            // Disabled if the player can't afford it at setup time. ButtonPressed checks
            // affordability again before buying.
            if (decoration.buttonPrice <= 0)
            {
                button.interactable = (GameManager.Instance.HasCoins(decoration.coinPrice));
            }
            else
            {
                button.interactable = (GameManager.Instance.HasButtons(decoration.buttonPrice));
            }
        }
        dec = decoration;
        this.locationId = locationId;
    }

    public void ButtonPressed()
    {
        if (dec.active)
        {
            // The manager hides the world object and clears the location's active id and saved
            // active value.
            DecorationManager.instance.RemoveDecorationFromTheWorld(locationId);
            dec.active = false;
            DecorationManager.instance.OpenDecorationLocation(locationId);
            AudioManager.instance.PlaySound(FxClips.Click, 0, 1, 1);
        }
        else if (dec.owned)
        {
            // AddDecorationIntoWorld first removes whatever else is active at this location.
            DecorationManager.instance.AddDecorationIntoWorld(locationId, dec.id);
            dec.active = true;
            AudioManager.instance.PlaySound(FxClips.Click, 0, 1, 1);
            DecorationManager.instance.OpenDecorationLocation(locationId);
        }
        else if (dec.buttonPrice <= 0 && GameManager.Instance.HasCoins(dec.coinPrice))
        {
            AudioManager.instance.PlaySound(FxClips.SaleComplete, 0, 1, 1);
            AudioManager.instance.PlaySound(FxClips.Click, 0, 1, 1);

            // Places the item, records ownership in saveData through BuyDecoration, and only then
            // deducts the price.
            DecorationManager.instance.AddDecorationIntoWorld(locationId, dec.id);
            dec.owned = true;
            dec.active = true;
            DecorationManager.instance.BuyDecoration(locationId, dec.id);

            GameManager.Instance.SpendCoins(dec.coinPrice);
            DecorationManager.instance.OpenDecorationLocation(locationId);
        }
        else if (dec.buttonPrice > 0 && GameManager.Instance.HasButtons(dec.buttonPrice))
        {
            AudioManager.instance.PlaySound(FxClips.SaleComplete, 0, 1, 1);
            AudioManager.instance.PlaySound(FxClips.Click, 0, 1, 1);

            DecorationManager.instance.AddDecorationIntoWorld(locationId, dec.id);
            dec.owned = true;
            dec.active = true;
            DecorationManager.instance.BuyDecoration(locationId, dec.id);

            GameManager.Instance.SpendButtons(dec.buttonPrice);
            DecorationManager.instance.OpenDecorationLocation(locationId);
        }


    }
}
