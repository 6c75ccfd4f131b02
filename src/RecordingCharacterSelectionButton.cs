/*
 * Enlarges a character portrait button when it is chosen and shrinks the one chosen before it,
 * tracked in a single static reference. On wake it either shows the ally's unlock percentage or
 * blacks out the portrait and hides the bar.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RecordingCharacterSelectionButton : MonoBehaviour, IPointerDownHandler {
    /// <summary>
    /// The one button currently enlarged, shared by all instances and replaced whenever another
    /// button is chosen.
    /// </summary>
    private static RecordingCharacterSelectionButton active = null;

    public Image progressBar;
    public Image mainImage;

    void Awake() {
        // The menu button's column index is cast straight to the ally type, so columns line up
        // with the enum values.
        AllyDescriptor.AType ally = (AllyDescriptor.AType) this.GetComponent<GamepadMultirowMenuButton>().indexX;
        if( Session.getInstance().isAllyUnlocked(ally) ) {
            progressBar.fillAmount = Session.getInstance().getCharacterUnlockPercentage(ally);
        } else {
            mainImage.color = Color.black;
            this.progressBar.transform.parent.gameObject.SetActive(false);
        }
    }

    void Start() {
        
    }
    void Update() {
        
    }

    public void OnSelect() {
        if(this.GetComponent<GamepadMultirowMenuButton>().parentMenu.interactable) {
            this.transform.localScale = Vector3.one * 1.2f;
            if (active != null && active != this) {
                active.Deselect(false);
            }
            active = this;
        }
    }
    public void Deselect(bool force) {
        if(force || this.GetComponent<GamepadMultirowMenuButton>().parentMenu.interactable) {
            this.transform.localScale = Vector3.one;
        }
    }
    public void OnDeselect() {
    }

    public void OnPointerDown(PointerEventData eventData) {
        this.transform.localScale = Vector3.one * 1.2f;
        if (active != null && active != this) {
            // Passing true shrinks the old button even while its menu is not interactable.
            active.Deselect(true);
        }
        active = this;
    }
}
