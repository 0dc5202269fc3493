// Achievement API names as Steam knows them.
public enum SteamEnumAchv
{
    API_achv_basic, API_achv_warming, API_achv_reaching, API_achv_ascension,
    API_achv_destroyer, API_achv_resourceful, API_achv_chameleon, API_achv_contributor
}
