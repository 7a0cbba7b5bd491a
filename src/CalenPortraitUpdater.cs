/*
 * Shows or hides two sets of portrait objects to match PlayerData.HasArmor: the armor pieces when
 * it is true and the tunic pieces when it is false. Start applies the starting look. Update reads
 * the flag every frame and redraws only when it differs from the cached WearingArmor.
 */
using UnityEngine;

public class CalenPortraitUpdater : MonoBehaviour
{
    public GameObject ArmorTop;
    public GameObject ArmorBelt;
    public GameObject ArmorBoots;
    public GameObject ArmorPauldron;
    public GameObject ArmorSword;
    public GameObject ArmorLeftArm;
    public GameObject ArmorRightArm;
    public GameObject TunicTop;
    public GameObject TunicBelt;
    public GameObject TunicBoots;
    public GameObject TunicLeftArm;
    public GameObject TunicRightArm;

    /// <summary>
    /// Last armor flag applied to the portrait, so Update can skip SetActive calls while nothing
    /// changes.
    /// </summary>
    private bool WearingArmor;

    /// <summary>
    /// Each of the twelve references must be assigned; a missing one stops the toggling partway.
    /// </summary>
    private void UpdateImages() {
        ArmorTop.SetActive(WearingArmor);
        ArmorBelt.SetActive(WearingArmor);
        ArmorBoots.SetActive(WearingArmor);
        ArmorPauldron.SetActive(WearingArmor);
        ArmorSword.SetActive(WearingArmor);
        ArmorLeftArm.SetActive(WearingArmor);
        ArmorRightArm.SetActive(WearingArmor);

        TunicTop.SetActive(!WearingArmor);
        TunicBelt.SetActive(!WearingArmor);
        TunicBoots.SetActive(!WearingArmor);
        TunicLeftArm.SetActive(!WearingArmor);
        TunicRightArm.SetActive(!WearingArmor);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Both branches redraw, so the portrait is set at startup even when WearingArmor already
        // holds the matching default false.
        if (DataManager.Instance.PlayerData.HasArmor) {
            WearingArmor = true;
            UpdateImages();
        } else {
            WearingArmor = false;
            UpdateImages();
        } 
    }

    // Update is called once per frame
    void Update()
    {
        if (DataManager.Instance.PlayerData.HasArmor && !WearingArmor) {
            WearingArmor = true;
            UpdateImages();
        } else if (!DataManager.Instance.PlayerData.HasArmor && WearingArmor) {
            WearingArmor = false;
            UpdateImages();
        }
    }
}
