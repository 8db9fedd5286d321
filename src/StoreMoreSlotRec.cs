/// <summary>
/// Serializable record of one store entry: name, active flag, keys, links and two status flags.
/// </summary>
[System.Serializable]
public class StoreMoreSlotRec
{
    public string   Name;
    public bool     Active;
    public string   FileNameKey;
    public string   AppId;

    public string   PicUrl;
    public string   NetUrl;

    public bool     IsNeedLoadPic;
    public bool     IsSync;
}
