/*
 * Gives a placed structure its health, its use actions and its damage handling. Start looks up the
 * player's audio source, inventory and map camera by scene path. Each Use method stores this
 * object on the inventory, toggles the inventory window, main panel and map, and opens a crafting
 * pane. Each Damage method turns a tool into a fixed amount and passes it to Damage_. When health
 * reaches zero, Damage_ refunds part of the recipe, removes the building through the placer given
 * by SetObstaclePlacer, destroys it and refreshes the pathfinding graph over its area.
 */
using UnityEngine;

public class Building : MonoBehaviour
{
    public float maxHealth = 100;
    public float currentHealth = 100;
    public AudioClip[] hitSound;
    public AudioClip deathSound;

    private ObstaclePlacer obstaclePlacer;
    private AudioSource audioSource;

    private ValmerexInventory valmerexInventory;

    private GameObject map;

    void Start()
    {
        audioSource = GameObject.Find("AdvancedPlayer/FPSCamera").GetComponent<AudioSource>();
        valmerexInventory = GameObject.Find("AdvancedPlayer").GetComponent<ValmerexInventory>();
        map = GameObject.Find("UI Root/MapCamera");
    }

    void Update()
    {

    }

    /// <summary>
    /// Each call toggles the window, panel and map, so a second call closes what the first one
    /// opened.
    /// </summary>
    void UseCampfire()
    {
        valmerexInventory.campfire = gameObject;
        vp_Utility.Activate(valmerexInventory.inventoryWindow, !vp_Utility.IsActive(valmerexInventory.inventoryWindow));
        vp_Utility.Activate(valmerexInventory.mainPanel, !vp_Utility.IsActive(valmerexInventory.mainPanel));
        map.SetActive(!map.activeSelf);
        valmerexInventory.inventoryWindow.transform.Find("Inventory").GetComponent<UIToggle>().value=false;
        valmerexInventory.inventoryWindow.transform.Find("Crafting").GetComponent<UIToggle>().value=true;
        valmerexInventory.inventoryWindow.transform.Find("Protection").GetComponent<UIToggle>().value=false;
        // The toggle is cleared and then set, so its value goes through a change even when it was
        // already on.
        valmerexInventory.inventoryWindow.transform.Find("CraftingPane/Miscellaneous").GetComponent<UIToggle>().value=false;
        valmerexInventory.inventoryWindow.transform.Find("CraftingPane/Miscellaneous").GetComponent<UIToggle>().value=true;
    }

    void UseFurnace()
    {
        valmerexInventory.furnace = gameObject;
        vp_Utility.Activate(valmerexInventory.inventoryWindow, !vp_Utility.IsActive(valmerexInventory.inventoryWindow));
        vp_Utility.Activate(valmerexInventory.mainPanel, !vp_Utility.IsActive(valmerexInventory.mainPanel));
        map.SetActive(!map.activeSelf);
        valmerexInventory.inventoryWindow.transform.Find("Inventory").GetComponent<UIToggle>().value=false;
        valmerexInventory.inventoryWindow.transform.Find("Crafting").GetComponent<UIToggle>().value=true;
        valmerexInventory.inventoryWindow.transform.Find("Protection").GetComponent<UIToggle>().value=false;
        valmerexInventory.inventoryWindow.transform.Find("CraftingPane/Miscellaneous").GetComponent<UIToggle>().value=false;
        valmerexInventory.inventoryWindow.transform.Find("CraftingPane/Miscellaneous").GetComponent<UIToggle>().value=true;
    }

    void UseWorkbench(){
        valmerexInventory.workbench = gameObject;
        vp_Utility.Activate(valmerexInventory.inventoryWindow, !vp_Utility.IsActive(valmerexInventory.inventoryWindow));
        vp_Utility.Activate(valmerexInventory.mainPanel, !vp_Utility.IsActive(valmerexInventory.mainPanel));
        map.SetActive(!map.activeSelf);
        valmerexInventory.inventoryWindow.transform.Find("Inventory").GetComponent<UIToggle>().value=false;
        valmerexInventory.inventoryWindow.transform.Find("Crafting").GetComponent<UIToggle>().value=true;
        valmerexInventory.inventoryWindow.transform.Find("Protection").GetComponent<UIToggle>().value=false;
        // This is the same sequence as the campfire and furnace, but it opens the Buildings pane
        // instead of Miscellaneous.
        valmerexInventory.inventoryWindow.transform.Find("CraftingPane/Buildings").GetComponent<UIToggle>().value=false;
        valmerexInventory.inventoryWindow.transform.Find("CraftingPane/Buildings").GetComponent<UIToggle>().value=true;
    }

    void UseWoodenStorageBox()
	{
	}

    void UseWaterWell()
    {
        GameObject.Find("AdvancedPlayer").SendMessage("Drink");
    }

    /// <summary>
    /// The damage argument is ignored. A rock hit has a 50% chance to deal 5 and otherwise does
    /// nothing.
    /// </summary>
    void DamageRock(float damage)
	{
        if(Random.Range(0f,1f)<0.5f){
            Damage_(5);
        }
	}

    void DamageWoodenClub(float damage)
	{
        Damage_(8);
	}

    void DamageStoneClub(float damage)
	{
        Damage_(8);
    }

    void DamageStoneHatchet(float damage)
	{
        Damage_(10);
	}

    void DamageIronHatchet(float damage)
	{
        Damage_(20);
	}

    void DamageStonePickaxe(float damage)
	{
        Damage_(10);
    }

    void DamageIronPickaxe(float damage)
    {
        Damage_(20);
    }

    void DamageBloodyFireAxe(float damage)
    {
        Damage_(30);
    }

    void DamageBloodyMachete(float damage)
    {
        Damage_(30);
    }

    void DamageBloodySpikedBat(float damage)
    {
        Damage_(20);
    }

    void Damage_(float damage)
    {
        // A building already at zero returns here, so the refund and destroy steps run only once.
        if (currentHealth <= 0)
        {
            return;
        }

        // Negative damage heals, capped at maxHealth. For example, 95 health with -20 damage gives
        // min(115, 100) = 100.
        currentHealth = Mathf.Min(currentHealth - damage, maxHealth);

        // All death handling sits inside this check, so with no audio source health still drops
        // but the building is not removed.
        if (audioSource != null)
        {
            audioSource.pitch = Time.timeScale;
            if (currentHealth <= 0)
            {
                audioSource.PlayOneShot(deathSound);

                // only return 75% to the user
                string name = valmerexInventory.placeablePrefabs[int.Parse(gameObject.name)].name;
                // The object's name is parsed as an index into placeablePrefabs, and that prefab's
                // name keys the recipe. Each ingredient is refunded at 75%, rounded. For example,
                // 4 units gives RoundToInt(3.0) = 3.
                Item item = valmerexInventory.getItems()[name];
                for (int i = 0; i < item.itemsNeeded.Length; i++)
                {
                    valmerexInventory.PickupItem2(item.itemsNeeded[i], Mathf.RoundToInt(item.unitsNeeded[i] * 0.75f));
                }

                // The bounds start with zero size at the building's position and grow to cover
                // every child collider. Colliders are enabled before their bounds are read so that
                // each one adds to the area.
                Bounds b = new Bounds(transform.position, Vector3.zero);
                
                foreach (var col in gameObject.GetComponentsInChildren<Collider>())
                {
                    col.enabled = true;
                    b.Encapsulate(col.bounds);
                }

                // The obstacle placer must have been set by this point.
                obstaclePlacer.RemovePlayersBuilding(gameObject);

                Destroy(gameObject);

				
				// Destroy takes effect at the end of the frame, so the layer is still readable
				// here. Only buildings on the Obstacle layer update the pathfinding graph over the
				// collected bounds.
				if (gameObject.layer == LayerMask.NameToLayer("Obstacle")) {
					AstarPath.active.UpdateGraphs(b);
				}
			}
            else
            {
                // The integer Random.Range excludes its upper bound, so any clip in hitSound can
                // be picked.
                if (hitSound.Length > 0)
                    audioSource.PlayOneShot(hitSound[Random.Range(0, hitSound.Length)]);
            }
        }
    }

    public float GetCurrentHealth()
    {
        return currentHealth;
    }

    public void SetCurrentHealth(float currentHealth)
    {
        this.currentHealth = currentHealth;
    }

    public void SetObstaclePlacer(ObstaclePlacer obstaclePlacer)
    {
        this.obstaclePlacer = obstaclePlacer;
    }
}
