/*
 * Runs the skill selection screen. It lays out the main menu's skills in a grid ordered by
 * OpenOrderId and lets only opened skills be dragged. It highlights one pending new skill and can
 * hook the tutorial to that icon's drag, and it sells the two extra slots through
 * BillingController. Start builds the grid only when a MainMenuController is in the scene, and
 * StartTutorial must run before InitSkillSlots for the tutorial to get the highlighted icon. On
 * disable, the names in UIDraggedSkillIcon.SelectedSkills are written to the player profile and
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkillSelectorDialogController : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so the dialog that woke most recently is the one reachable here.
    /// </summary>
    public static SkillSelectorDialogController Instance { get; private set; }
    public UILabel SkillNameLabel;
    public UILabel DescriptionLabel;

    public UIWidget SkillArea;
    public GameObject SkillSlotPrefab;
    public GameObject SkillIconPrefab;
    public List<UISkillSlot> ActiveSlotList = new List<UISkillSlot>();

    public UnityEngine.GameObject SkillHighlightEffect;
    public UnityEngine.GameObject SlotHighlightEffect;
    public UISkillSlot SkillSlot4;
    public UISkillSlot SkillSlot5;

    /// <summary>
    /// Rows times columns sets the slot count, 15 by default; skills past that count get no icon.
    /// </summary>
    public int RowsCount = 3;
    public int ColumnsCount = 5;
    /// <summary>
    /// Set by HighlightNewSkill and cleared once the matching icon is built, so the effect appears
    /// on one build only.
    /// </summary>
    private string _highlightedSkillNameKey;

    /// <summary>
    /// Found by StartTutorial and null otherwise. When it is null, InitSkillSlots adds the
    /// highlight without the drag hook.
    /// </summary>
    private SkillTutorialDialog _tutorial;
    private MainMenuController _mainMenuController;

    private void Awake() {
        Instance = this;
    }

    private void OnEnable() {
        InGameData.Analytics.LogScreen("Skill selector dialog");
    }

    private void OnDisable() {
        // Nothing is saved when the menu or its player profile is absent.
        if (MainMenuController.Instance == null) {
            return;
        }
        InternalPlayerProfile player = (InternalPlayerProfile) MainMenuController.Instance.InternalPlayer;
        if (player == null) {
            return;
        }
        // Saved by skill asset name, the same key InitSkillSlots checks against the opened skills.
        player.SelectedSkills = UIDraggedSkillIcon.SelectedSkills.Select(s => s.Skill.name).ToArray();
        player.SaveData();
    }

	// Use this for initialization
	void Start () {
	    // The banner is hidden even when no menu is found.
	    AdController.HideBanner();

        _mainMenuController = FindObjectOfType<MainMenuController>();
	    // Without a menu neither the grid nor the close button works, since both read
	    // _mainMenuController.
	    if (_mainMenuController == null) {
	        return;
	    }

	    InitSkillSlots();
        InitSelectedSkillSlots();
	}

    public void HighlightNewSkill(string nameKey) {
        // Only stores the key; the effect is added on the next InitSkillSlots.
        _highlightedSkillNameKey = nameKey;
    }

    public void HighlightAditionalSkillSlots() {
        if (SkillSlot4 != null && SlotHighlightEffect != null && !SkillSlot4.IsOpened) {
            // Each call adds another effect instance under every extra slot that is still closed.
            NGUITools.AddChild(SkillSlot4.gameObject, SlotHighlightEffect);
        }
        if (SkillSlot5 != null && SlotHighlightEffect != null && !SkillSlot5.IsOpened) {
            NGUITools.AddChild(SkillSlot5.gameObject, SlotHighlightEffect);
        }
    }

    public void StartTutorial(string highlightedSkillNameKey) {
        HighlightNewSkill(highlightedSkillNameKey);

        // The true flag includes inactive children, so a hidden tutorial is found and then shown;
        // the first match is used.
        _tutorial = GetComponentsInChildren<SkillTutorialDialog>(true).FirstOrDefault();
        if (_tutorial != null) {
            _tutorial.gameObject.SetActive(true);
        }
    }

    public void OnCloseButonPressed() {
	    if (_mainMenuController == null) {
	        return;
	    }
        _mainMenuController.HideDialog(false, null);
	}

    private void OpenExternalSkillSlots() {
        // Reads the player from the social network controller, not from the main menu used in
        // OnDisable.
        InternalPlayerProfile player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile;
        if (player == null) {
            return;
        }
        // One external slot opens slot 4, and two or more open both; slots are never closed here.
        if (this.SkillSlot4 != null && player.ExternalSkillSlots > 0) {
            this.SkillSlot4.IsOpened = true;
        }
        if (this.SkillSlot5 != null && player.ExternalSkillSlots > 1) {
            this.SkillSlot5.IsOpened = true;
        }
    }

    public void InitSkillSlots() {
	    if (SkillArea == null) {
	        return;
	    }

	    // Unity completes Destroy at the end of the frame, so old cells coexist with the new ones
	    // until then.
	    foreach (var slot in SkillArea.transform.Cast<Transform>()) {
	        Destroy(slot.gameObject);
	    }
        
	    // Runs on every rebuild, so newly bought slots show as open.
	    this.OpenExternalSkillSlots();

        var openSkills = InGameData.Instance.GetOpenedSkills();
	    var skillsCount = _mainMenuController.SkillMap.Count;
	    var skills = _mainMenuController.SkillMap.Select(x => x.Value).OrderBy(s => s.OpenOrderId).ToList();

	    // For example, a 500 by 300 area with 5 columns and 3 rows gives 100 by 100 cells. Column
	    // 0, row 0 sits at (-200, 100), and column 4, row 2 at (200, -100).
	    var overallWidth = SkillArea.width;
	    var overallHeight = SkillArea.height;

	    var cellWidth = overallWidth / ColumnsCount;
	    var cellHeight = overallHeight / RowsCount;

	    var skillIndex = 0;
        for (int row = 0; row < RowsCount; row++) {
	        for (int column = 0; column < ColumnsCount; column++) {
	            var slot = NGUITools.AddChild(SkillArea.gameObject, SkillSlotPrefab);
                slot.transform.localPosition = new Vector3((column + 0.5f) * cellWidth - SkillArea.width / 2f, SkillArea.height / 2f - (row + 0.5f) * cellHeight);

	            // Every cell gets a slot; only the icon is skipped once the skills run out.
	            if (skillIndex >= skillsCount) {
	                continue;
	            }

                var skill = skills[skillIndex];
                var skillGameObject = NGUITools.AddChild(slot, SkillIconPrefab);

                var uiDraggedSkillIcon = skillGameObject.GetComponent<UIDraggedSkillIcon>();
	            uiDraggedSkillIcon.SkillSprite.sprite2D = skill.IconSprite;
	            uiDraggedSkillIcon.Skill = skill;
	            // A null opened list leaves every skill locked.
	            var isOpened = openSkills != null && openSkills.Contains(skill.name);
	            uiDraggedSkillIcon.IsDragDropEnabled = isOpened;
	            if (!isOpened) {
	                uiDraggedSkillIcon.IsOpened = false;
	            } else {
	                // An opened skill also gets a hidden, non-draggable copy drawn 3 depth units
	                // lower, linked as its BackgroundSkillIcon.
	                var backSkillGameObject = NGUITools.AddChild(slot, SkillIconPrefab);
	                UIDraggedSkillIcon backUiDraggedSkillIcon = backSkillGameObject.GetComponent<UIDraggedSkillIcon>();
	                backUiDraggedSkillIcon.SkillSprite.sprite2D = skill.IconSprite;
	                backUiDraggedSkillIcon.Skill = skill;
	                backUiDraggedSkillIcon.IsDragDropEnabled = false;
                    backUiDraggedSkillIcon.SkillSprite.depth -= 3;
                    backUiDraggedSkillIcon.IsVisible = false;

                   uiDraggedSkillIcon.BackgroundSkillIcon = backUiDraggedSkillIcon;
	                uiDraggedSkillIcon.IsOpened = true;
	            }

                // The key is cleared after the first match, so only one icon is highlighted.
                if (this._highlightedSkillNameKey == skill.name) {
                    NGUITools.AddChild(skillGameObject, SkillHighlightEffect);
                    if (_tutorial != null) {
                        _tutorial.SkillIcon = uiDraggedSkillIcon;
                        uiDraggedSkillIcon.DragStartEvent += _tutorial.OnDragSkillTap;
                    }
                    _highlightedSkillNameKey = null;
                }

                skillIndex++;
	        }
	    }
	}

    private void InitSelectedSkillSlots() {
	}

    public void SetDescription(SkillProfile skill) {
	    // Both labels show localized text looked up from the skill's keys.
	    this.SkillNameLabel.text = Localization.Get(skill.NameKey);
	    this.DescriptionLabel.text = Localization.Get(skill.DescriptionKey);
	}


    public void OpenSlot4() {
        // Particles under both extra slots are turned off before any check, even if no purchase
        // follows.
        DisableParticles();

        InternalPlayerProfile player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile;
        if (BillingController.Instance == null || player == null) {
            return;
        }

        // A pending unvalidated SkillSlot4 product is consumed directly instead of being bought
        // again.
        var validProducts = BillingController.Instance.NonValidatetProducts;
        if (validProducts != null && validProducts.Any(x => x.ProductType == BillingController.ProductType.SkillSlot4)) {
            BillingController.Instance.ConsumeProduct(BillingController.ProductType.SkillSlot4, res => {
                // Failed results end the flow silently; only a Complete result goes on.
                if (res == null || res.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete) {
                    // err
                } else {
                    player.AddExternalSkillSlot(result => {
                        // The slot opens only when the profile reports success and the slot still
                        // exists.
                        if (!result || this.SkillSlot4 == null) {
                            return;
                        }
                        this.SkillSlot4.IsOpened = true;
                        // success
                    });
                }
            }, true);
        } else {
            // new purchase
            BillingController.Instance.Purchase(BillingController.ProductType.SkillSlot4, res => {
                if (res == null || res.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete) {
                    // err
                } else {
                    // A completed purchase is consumed next, and only a completed consume adds the
                    // slot.
                    BillingController.Instance.ConsumeProduct(BillingController.ProductType.SkillSlot4, res2 => {
                        if (res2 == null || res2.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete) {
                            // err
                        } else {
                            player.AddExternalSkillSlot(result => {
                                if (!result || this.SkillSlot4 == null) {
                                    return;
                                }
                                this.SkillSlot4.IsOpened = true;
                                // success
                            });
                        }
                    }, true);
                }
            });
        }
    }

    public void OpenSlot5() {
        DisableParticles();

        InternalPlayerProfile player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile;
        if (BillingController.Instance == null || player == null) {
            return;
        }

        // With no external slot yet, a tap on slot 5 buys slot 4 instead, so slots open in order.
        if (player.ExternalSkillSlots < 1) {
            OpenSlot4();
            return;
        }

        var validProducts = BillingController.Instance.NonValidatetProducts;
        // Same flow as OpenSlot4, using the SkillSlot5 product and slot.
        if (validProducts != null && validProducts.Any(x => x.ProductType == BillingController.ProductType.SkillSlot5)) {
            BillingController.Instance.ConsumeProduct(BillingController.ProductType.SkillSlot5, res => {
                if (res == null || res.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete) {
                    // err
                } else {
                    player.AddExternalSkillSlot(result => {
                        if (!result || this.SkillSlot5 == null) {
                            return;
                        }
                        this.SkillSlot5.IsOpened = true;
                        // success
                    });
                }
            }, true);
        } else {
            // new purchase
            BillingController.Instance.Purchase(BillingController.ProductType.SkillSlot5, res => {
                if (res == null || res.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete) {
                    // err
                } else {
                    BillingController.Instance.ConsumeProduct(BillingController.ProductType.SkillSlot5, res2 => {
                        if (res2 == null || res2.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete) {
                            // err
                        } else {
                            player.AddExternalSkillSlot(result => {
                                if (!result || this.SkillSlot5 == null) {
                                    return;
                                }
                                this.SkillSlot5.IsOpened = true;
                                // success
                            });
                        }
                    }, true);
                }
            });
        }
    }

    private void DisableParticles() {
        // Deactivates every object holding a ParticleSystem under the two slots, which includes
        // highlight effects made of particle systems.
        if (SkillSlot4 != null) {
            foreach (var child in SkillSlot4.GetComponentsInChildren<ParticleSystem>()) {
                child.gameObject.SetActive(false);
            }
        }
        if (SkillSlot5 != null) {
            foreach (var child in SkillSlot5.GetComponentsInChildren<ParticleSystem>()) {
                child.gameObject.SetActive(false);
            }
        }
    }
}
