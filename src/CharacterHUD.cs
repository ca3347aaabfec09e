/*
 * Displays the player's health, stamina, lantern oil, equipped weapons and context prompts,
 * reading from components on the object tagged Player. If Start finds no player, the component
 * disables itself. Weapon icons refresh only on the ChangedWeapon and Respawn events, which are
 * registered in Awake and removed in OnDestroy. HP, stamina, prompts and lantern oil are polled
 * every Update. Visibility is switched through a CanvasGroup's alpha rather than by deactivating
 * objects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CharacterHud : MonoBehaviour {

	public RectTransform staminaSlider;

    public UIPlayerHP playerHp;
	public Slider lanternSlider;

	public UIContextAction interactAction;
	public UIContextWeaponAction equipWeaponAction;

	public UIWeaponInfo leftHand;
	public UIWeaponInfo rightHand;

    public Image oilRefill;

    [Header("Equip Details")]
    public float twoHandedLeftSlotAlpha;

	private Teseo character;
    private vMeleeManager meleeManager;
    private CharacterInteraction interactionSystem;
	private Transform cachedTransform;
	private float staminaSliderSize;
	private Image staminImage;

	public void HideHUDActions() {
		interactAction.gameObject.SetActive(false);
		equipWeaponAction.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only shows the HUD again while the character is alive, so the enable and weapon-change paths
	/// cannot reveal it after death.
	/// </summary>
	public void ShowHUD() {
		CanvasGroup canvasGroup = cachedTransform.GetComponent<CanvasGroup>();
		if (canvasGroup != null && character != null && character.IsAlive) {
			canvasGroup.alpha = 1;
		}
	}

	public void HideHUD() {
		CanvasGroup canvasGroup = cachedTransform.GetComponent<CanvasGroup>();
		if (canvasGroup != null) {
			canvasGroup.alpha = 0;
		}
	}


	void Awake() {
		EventDispatcher.AddListener(GameEvent.ChangedWeapon, OnChangeWeapon);
		EventDispatcher.AddListener(GameEvent.Respawn, OnRespawn);
		cachedTransform = transform;
	}

	void OnDestroy() {
		EventDispatcher.RemoveListener(GameEvent.ChangedWeapon, OnChangeWeapon);
		EventDispatcher.RemoveListener(GameEvent.Respawn, OnRespawn);
	}
	
	// Use this for initialization
	void Start () {
		// When no player exists, InitPlayer sets enabled to false, so Update stops running. The
		// early return below then skips setup that would read the missing player.
		InitPlayer();
        HideHUDActions();
		if (character == null) {
			return;
		}
		UpdateCurrentWeapons();
        playerHp.Init();

        staminImage = staminaSlider.transform.Find("Fill").GetComponent<Image>();
		// Stored as width per stamina point. For example, a width of 200 with maxStamina 100 gives
		// 2, so if maxStamina later rises to 150, UpdateHpAndStamina widens the bar to 300.
		staminaSliderSize = staminaSlider.sizeDelta.x;
		staminaSliderSize /= character.maxStamina;
	}

	void OnEnable() {
		ShowHUD();
	}
	
	// Update is called once per frame
	void Update () {
        if(character == null) {
            return;
        }

		UpdateHpAndStamina();
		UpdateContextActions();
		UpdateLantern();
    }

	private void OnChangeWeapon() {
		if(isActiveAndEnabled && character != null) {
			UpdateCurrentWeapons();
			ShowHUD();
        }
	}

	private void OnRespawn() {
		UpdateCurrentWeapons();
		ShowHUD();
	}

	private void InitPlayer() {
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if(player != null) {
			character = player.GetComponent<Teseo>();
			meleeManager = player.GetComponent<vMeleeManager>();
            interactionSystem = player.GetComponent<CharacterInteraction>();
		} else {
			character = null;
            interactionSystem = null;
            meleeManager = null;
			enabled = false;
		}
	}

    private void UpdateCurrentWeapons() {
        // In lantern mode the left icon shows the lantern, the right icon is empty and the oil
        // slider is shown. Otherwise, a two-handed weapon in the right hand is drawn in both icons
        // with the left one dimmed.
        if (meleeManager.useLantern) {
            leftHand.SetLantern(meleeManager.lantern);
            rightHand.SetWeapon(null);
			lanternSlider.gameObject.SetActive(true);
		}else {
			lanternSlider.gameObject.SetActive(false);
			vCollectableMelee leftItem = meleeManager.LeftHandWeapon;
			vCollectableMelee rightItem = meleeManager.RightHandWeapon;
			if (rightItem != null && rightItem.meleeWeapon.useTwoHand) {
				leftHand.GetComponent<CanvasGroup>().alpha = twoHandedLeftSlotAlpha;
				leftHand.SetWeapon(rightItem);
				rightHand.SetWeapon(rightItem);
			} else {
				leftHand.SetWeapon(leftItem);
				rightHand.SetWeapon(rightItem);
				leftHand.GetComponent<CanvasGroup>().alpha = 1;
			}
		}
    }

    private void UpdateContextActions() {
        // The interact and equip prompts are shown only while the interaction system is enabled;
        // otherwise both are hidden.
        if (interactionSystem.enabled) {
            UpdateActionHUD();
            UpdateEquipmentHUD();
        } else {
            HideHUDActions();
        }
        
    }

    private void UpdateActionHUD() {
        // The interact prompt is hidden during an interaction, on ladders, while climbing or
        // carrying, and after death. Otherwise it follows the nearest interactable.
        if(interactionSystem.inInteraction || character.usingLadder || character.climbing || character.isCarrying || character.IsDead()) {
            interactAction.gameObject.SetActive(false);                
        } else {
            Interactable interactable = character.nearestInteractable;
            if (interactable == null) {
                interactAction.gameObject.SetActive(false);
            } else {
                interactAction.SetAction(interactable);
            }
        }

        UpdateCurrentInteraction();
    }

    private void UpdateCurrentInteraction() {
        InteractObject c = interactionSystem.CurrentInteractor();
        // The refill gauge fills with the normalized interaction time only for an interactor
        // tagged OilPuddle. Any other interactor leaves the gauge as it was.
        if (c == null || character.IsDead()) {
            oilRefill.enabled = false;
        } else if (c.CompareTag("OilPuddle")) {
            oilRefill.enabled = true;
            oilRefill.fillAmount = c.NormalizedInteractionTime();
        }
    }

    private void UpdateEquipmentHUD() {
        if (meleeManager.pickedWeapon == null) {
            equipWeaponAction.gameObject.SetActive(false);
        } else {
            vCollectableMelee item = meleeManager.pickedWeapon;
            equipWeaponAction.SetWeapon(item);
        }
    }

    private void UpdateHpAndStamina() {
        float sliderSize = staminaSliderSize * character.maxStamina;
        // The bar is resized only when maxStamina has changed its width, so it is not rebuilt
        // every frame. The fill then shows current stamina as a fraction of the maximum.
        if(!Mathf.Approximately(sliderSize, staminaSlider.sizeDelta.x)) {
            staminaSlider.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Round(staminaSliderSize * character.maxStamina));
        }
        staminImage.fillAmount = character.currentStamina / character.maxStamina;
    }

    private void UpdateLantern() {
        // The slider is active only in lantern mode, as set by UpdateCurrentWeapons.
        if (lanternSlider.gameObject.activeSelf) {
            lanternSlider.value = meleeManager.lantern.normalizedOil;
        }
    }


}
