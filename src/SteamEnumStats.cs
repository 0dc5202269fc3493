// Stat API names as Steam knows them.
public enum SteamEnumStats { API_clears, API_easy_clears, API_medium_clears, API_hard_clears, API_perfects, API_stars }
