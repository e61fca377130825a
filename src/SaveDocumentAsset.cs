/*
 * A save document kept as an asset (the initial save that New Game loads), in the save file's
 * format: its Version and its Root tree. Document builds a fresh SaveDocument from it on each
 * use, so loading it never changes the asset.
 */
using UnityEngine;
using LitJson;

public class SaveDocumentAsset : ScriptableObject
{
    public int Version;
    public JsonData Root;

    public SaveDocument Document
    {
        get
        {
            if (Root == null)
            {
                return null;
            }
            return SaveDocument.Parse("{\"Version\":" + Version + ",\"Root\":" + Root.ToJson() + "}");
        }
    }
}
