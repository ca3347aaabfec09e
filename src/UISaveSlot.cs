/*
 * Save-slot button: Bind shows either the empty placeholder or a summary of a GameDataSlot,
 * submitting notifies the parent menu through ISaveSlotSelectHandler, and navigation only moves
 * left or right across interactable slots.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISaveSlot : Selectable, ISubmitHandler {
	public RectTransform emptySlot;
	public RectTransform slotInfo;
	public Text mode;
	public Text playTime;
    public Text numFragments;
    public Graphic diamondKey;
    public Graphic squareKey;
    public Graphic polygonKey;
    public Graphic[] echoes;
	public RawImage checkpointImage;
	public Image border;
    public Image permadeath;
    public Color missingPowerColor;
	public Color disabledColor = Color.gray;
	public AudioClip confirmClip;

    /// <summary>
    /// Tinted together by DoStateTransition in place of the base Selectable transition.
    /// </summary>
    [SerializeField] private CanvasRenderer[] renderers;
	private ISaveSlotSelectHandler controller;

	protected override void Start() {
		base.Start();
        UIMenuScreen menu = base.GetComponentInParent<UIMenuScreen>();
		// Null when the parent menu doesn't implement ISaveSlotSelectHandler, since this is an
		// as-cast.
		controller = menu as ISaveSlotSelectHandler;
	}

	public void OnSubmit(BaseEventData eventData) {
        UIPlaySound.Play(confirmClip);
		controller.OnSlotSelected(this);
	}

	/// <summary>
	/// Returning null blocks vertical navigation out of a slot.
	/// </summary>
	public override Selectable FindSelectableOnUp() {
		return null;
	}

	public override Selectable FindSelectableOnDown() {
		return null;
	}

	/// <summary>
	/// Walks the selectOnRight chain past non-interactable slots and stops at null or on reaching
	/// this slot again, so a loop ends; the target is selected here as well as returned, so
	/// A→B(disabled)→C selects C.
	/// </summary>
	public override Selectable FindSelectableOnRight() {
		Selectable selectable = navigation.selectOnRight;
		while (selectable != null && !selectable.IsInteractable() && selectable != this) {
			selectable = selectable.navigation.selectOnRight;
		}
		if (selectable != null && selectable != this) {
			selectable.Select();
		}
		return selectable;
	}

	/// <summary>
	/// Mirror of the right-hand search, along selectOnLeft.
	/// </summary>
	public override Selectable FindSelectableOnLeft() {
		Selectable selectable = navigation.selectOnLeft;
		while (selectable != null && !selectable.IsInteractable() && selectable != this) {
			selectable = selectable.navigation.selectOnLeft;
		}
		if (selectable != null && selectable != this) {
			selectable.Select();
		}
		return selectable;
	}

	/// <summary>
	/// Runs only with a target graphic on an active object, and the base transition is never
	/// called; disabled uses disabledColor with no border, highlighted is white with the border,
	/// normal is white without it, pressed is gray and leaves the border as it was, and other
	/// states change nothing.
	/// </summary>
	protected override void DoStateTransition(SelectionState state, bool instant) {
		if (targetGraphic != null && gameObject.activeInHierarchy) {
			switch (state) {
			case SelectionState.Disabled:
				foreach (CanvasRenderer renderer in renderers) {
					renderer.SetColor(disabledColor);
				}
				border.enabled = false;
				break;
			case SelectionState.Highlighted:
				foreach (CanvasRenderer renderer in renderers) {
					renderer.SetColor(Color.white);
				}
				border.enabled = true;
				break;
			case SelectionState.Normal:
				foreach (CanvasRenderer renderer in renderers) {
					renderer.SetColor(Color.white);
				}
				border.enabled = false;
				break;
			case SelectionState.Pressed:
				foreach (CanvasRenderer renderer in renderers) {
					renderer.SetColor(Color.gray);
				}
				break;
            }
		}
        
    }

    public void Bind(GameDataSlot slot) {
        // Invalid slots show only the placeholder, and the summary fields keep whatever they held.
        if (slot.IsValid()) {
			emptySlot.gameObject.SetActive(false);
			slotInfo.gameObject.SetActive(true);
			FillSlotInfo(slot);
		}
		else {
			emptySlot.gameObject.SetActive(true);
			slotInfo.gameObject.SetActive(false);
        }
    }

	private void FillSlotInfo(GameDataSlot slot) {
		// Any mode other than normal shows as nightmare; an empty checkpoint loads that mode's
		// DEFAULT image, otherwise the image named after the checkpoint under UI/Saves/<mode>/.
		if (slot.gameMode == GameConstants.NORMAL_MODE) {
			mode.text = Localizations.GetText("#MODE_NORMAL");
            if (string.IsNullOrEmpty(slot.header.checkpoint)) {
                checkpointImage.texture = Resources.Load<Texture>("UI/Saves/Normal/DEFAULT");
            }
            else {
                checkpointImage.texture = Resources.Load<Texture>("UI/Saves/Normal/" + slot.header.checkpoint);
            }
        } else {
			mode.text = Localizations.GetText("#MODE_NIGHTMARE");
            if (string.IsNullOrEmpty(slot.header.checkpoint)) {
                checkpointImage.texture = Resources.Load<Texture>("UI/Saves/Nightmare/DEFAULT");
            }
            else {
                checkpointImage.texture = Resources.Load<Texture>("UI/Saves/Nightmare/" + slot.header.checkpoint);
            }
        }

        if (permadeath != null) {
            // Optional marker, shown when ariannaDeads is above zero.
            permadeath.gameObject.SetActive(slot.header.ariannaDeads > 0);
        }

		playTime.text = TextUtils.FormatPlayTime(slot.header.playTime);
        numFragments.text = slot.header.numberOfFragments.ToString();

        // Owned keys are drawn white, missing ones in missingPowerColor.
        if (slot.header.diamodKey) {
            diamondKey.color = Color.white;
        }
        else {
            diamondKey.color = missingPowerColor;
        }

        if (slot.header.squareKey) {
            squareKey.color = Color.white;
        }
        else {
            squareKey.color = missingPowerColor;
        }

        if (slot.header.polygonKey) {
            polygonKey.color = Color.white;
        }
        else {
            polygonKey.color = missingPowerColor;
        }

        // Iterates the header's echo flags, so echoes needs at least that many entries.
        for (int i = 0; i < slot.header.echoes.Length; i++) {
            echoes[i].enabled = slot.header.echoes[i];
        }
    }
}
