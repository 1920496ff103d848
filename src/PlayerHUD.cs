/*
 * Drives the HUD: a card counter shown briefly after each pickup, a poster count out of four, the
 * island name, a spell list toggle and whole-HUD hiding through alpha. The card total is counted
 * once at Awake, and each pickup recounts the remaining Collectable objects to derive how many are
 * collected.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD root; its CanvasGroup hides everything while a state asks for it (talking).
/// </summary>
public class PlayerHUD : MonoBehaviour
{
    public ComboDisplay comboDisplay;
    public CastSpellDisplay castSpellDisplay;
    public Text collectableScore;
    public float collectableScoreTime = 3.0f;
    public Text posterTracker;
    public Text islandName;
    public GameObject spellList;

    private CanvasGroup group;
    private Coroutine hideScore;
    private int totalCollectables;
    // Cards collected this frame: their Destroy only takes effect at the frame's end.
    private int collectedThisFrame;

    void Awake()
    {
        group = GetComponent<CanvasGroup>();
        // Counted before SaveData removes the cards a save has already collected.
        totalCollectables = FindObjectsOfType<Collectable>().Length;
    }

    public void Setup(PlayerController player)
    {
        collectableScore.enabled = false;
        posterTracker.enabled = false;
        SetHiddenByState(false);
    }

    void LateUpdate()
    {
        // Zeroed every LateUpdate, so only pickups from the current frame are subtracted from the
        // live count.
        collectedThisFrame = 0;
    }

    public void ShowCollectableScore()
    {
        collectedThisFrame++;
        // Example: 10 cards at Awake, 7 still found with 2 picked up this frame leaves 5, shown as
        // "Cards 5 / 10".
        int left = FindObjectsOfType<Collectable>().Length - collectedThisFrame;
        collectableScore.text = "Cards " + (totalCollectables - left) + " / " + totalCollectables;
        collectableScore.enabled = true;
        // Restarting the hide coroutine keeps the counter up for the full time after the latest
        // pickup.
        if (hideScore != null)
        {
            StopCoroutine(hideScore);
        }
        hideScore = StartCoroutine(HideScoreLater());
    }

    private IEnumerator HideScoreLater()
    {
        yield return new WaitForSeconds(collectableScoreTime);
        hideScore = null;
        collectableScore.enabled = false;
    }

    public void HideCollectableScore()
    {
        if (hideScore != null)
        {
            StopCoroutine(hideScore);
            hideScore = null;
        }
        collectableScore.enabled = false;
    }

    public void PutUpPoster(int postersUp)
    {
        // The total of four is fixed here.
        posterTracker.text = "Posters " + postersUp + " / 4";
    }

    public void EnablePosterTracker(bool enable)
    {
        posterTracker.enabled = enable;
    }

    public void HideIslandName()
    {
        islandName.enabled = false;
    }

    public void SetHiddenByState(bool hidden)
    {
        group.alpha = hidden ? 0.0f : 1.0f;
    }

    public void ToggleSpellsHiddenByPlayer()
    {
        spellList.SetActive(!spellList.activeSelf);
    }
}
