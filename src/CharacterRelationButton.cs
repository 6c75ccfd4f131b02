using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A partner in the recordings window: its portrait and how much of the pair's talk is known.
/// </summary>
public class CharacterRelationButton : MonoBehaviour
{
    public delegate void OnAllySelect(int ally);

    public Image portraitImage;
    public Image progressBar;

    private AllyDescriptor.AType ally;
    private OnAllySelect onSelect;

    public void SetAlly(AllyDescriptor.AType _ally, DialogBox db, string portrait, OnAllySelect _onSelect, float progress)
    {
        ally = _ally;
        onSelect = _onSelect;
        portraitImage.sprite = db.getPortrait(portrait);
        progressBar.fillAmount = progress;
    }

    public void OnClick()
    {
        onSelect((int)ally);
    }
}
