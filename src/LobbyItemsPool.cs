/*
 * Keeps the bingo and slot lobby item lists alive between lobby switches by parking the inactive
 * list under a hidden holder.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbyItemsPool : MonoBehaviour
{
    [SerializeField]
    private RectTransform bingoLobbyItemsHolder;

    [SerializeField]
    private RectTransform slotLobbyItemsHolder;

    private List<RectTransform> bingoLobbyItems;

    private List<RectTransform> slotLobbyItems;

    public void Awake()
    {
        // Hiding both holders hides any items parked under them.
        bingoLobbyItemsHolder.gameObject.SetActive(false);
        slotLobbyItemsHolder.gameObject.SetActive(false);
    }

    /// <summary>
    /// A list counts as created once its Init method has stored it, even if empty.
    /// </summary>
    public bool IsLobbyItemsCreated(bool isSlotLobby)
    {
        if (isSlotLobby)
        {
            return slotLobbyItems != null;
        }
        else
        {
            return bingoLobbyItems != null;
        }
    }

    public void InitBingoLobbyItems(List<RectTransform> rs)
    {
        bingoLobbyItems = rs;
        // Storing the list also parks its items until a caller activates them.
        SetParentRectTransform(rs, bingoLobbyItemsHolder);
    }

    public void InitSlotLobbyItems(List<RectTransform> rs)
    {
        slotLobbyItems = rs;
        SetParentRectTransform(rs, slotLobbyItemsHolder);
    }

    public List<RectTransform> GetLobbyItems(bool isSlotLobby)
    {
        if (isSlotLobby)
        {
            // Asking for slot items parks the bingo list and returns the slot list, which may be
            // null.
            return ActivateSlotLobbyItems();
        }
        else
        {
            return ActivateBingoLobbyItems();
        }
    }

    /// <summary>
    /// Only the other list is parked. The caller is expected to reparent the returned items itself.
    /// If the slot list was never initialised, there is nothing to park.
    /// </summary>
    public List<RectTransform> ActivateBingoLobbyItems()
    {
        if (slotLobbyItems != null)
            SetParentRectTransform(slotLobbyItems, slotLobbyItemsHolder);
        return bingoLobbyItems;
    }

    public List<RectTransform> ActivateSlotLobbyItems()
    {
        if (bingoLobbyItems != null)
            SetParentRectTransform(bingoLobbyItems, bingoLobbyItemsHolder);
        return slotLobbyItems;
    }

    private void SetParentRectTransform(List<RectTransform> rs, RectTransform parentRt)
    {
        foreach (var itemRT in rs)
        {
            // SetParent with one argument keeps each item's world position.
            itemRT.SetParent(parentRt);
        }
    }
}
