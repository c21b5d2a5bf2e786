/*
 * Dialogue window actions: appear, hide, destroy, confirm, cancel and set the main text.
 */
using UnityEngine;

public interface IDialogueWindow {

    void Appear();
    void Hide();
    void Destroy();
    void Confirm();
    void Cancel();
    void SetMainText(string msg);
}
