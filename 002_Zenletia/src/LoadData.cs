/*
 * Keeps a persistent singleton that loads the treasure book from the server. UpdateTreasureBook
 * schedules LoadTreasureBook after zero or one second. That method requests friend metadata when
 * PetInspector has none, and requests the treasure book unless one is already held.
 */
using Zenletia.Common.Layouts;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.World;
using ZenleTia.Support.Controller;
using Valrinor;
using LitJson;

public class LoadData : SingletonGameobject<LoadData>
{
    private void Awake()
    {
        _dontDestroyOnLoad();
    }

    public void UpdateTreasureBook(bool instant = false)
    {
        // Invoke finds the method by its string name, so renaming LoadTreasureBook without
        // changing this string stops the load with no compile error.
        Invoke("LoadTreasureBook", instant == true ? 0f : 1f);
    }

    private void LoadTreasureBook()
    {
        if (PetInspector.instance.petMetas == null)
        {
            ApiRequest.FriendsMetas().Call(delegate (Result r)
            {
            }, delegate (ApiErrorType type)
            {
            });
        }

        // Only the treasure book request is skipped when a non-empty list exists; the metadata
        // request above still runs.
        if (TreasureInspector.instance != null && TreasureInspector.instance.treasureBookList != null && TreasureInspector.instance.treasureBookList.Length > 0) { return; }

        ApiRequest.TreasureBook()
            .Call(delegate (Result result)
            {
            }, delegate (ApiErrorType obj)
            {
            });
    }
}
