/*
 * Contract for a view that can close its popup on request.
 */
using UnityEngine;

public interface IEscape
{
    void ClosePopup();
}
