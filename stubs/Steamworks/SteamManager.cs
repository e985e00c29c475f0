// Stand-in for the SteamManager script that ships with Steamworks.NET (not the real script): one persistent
// object that starts the Steam stand-in in Awake, delivers its callbacks each Update and shuts it down.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	internal static SteamManager s_instance;
	bool m_bInitialized;

	// Reading Instance (or Initialized) makes a SteamManager when there is none; SafeInstance only looks.
	public static SteamManager Instance => s_instance != null ? s_instance : new GameObject("SteamManager").AddComponent<SteamManager>();
	public static bool SafeInstance => s_instance != null;
	public static bool Initialized => Instance.m_bInitialized;
	public string steamName => SteamFriends.GetPersonaName();

	void Awake()
	{
		if (s_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);
		m_bInitialized = SteamAPI.Init();
		if (!m_bInitialized) Debug.LogError("[Steamworks.NET] SteamAPI.Init() failed.");
	}

	void Update()
	{
		if (m_bInitialized) SteamAPI.RunCallbacks();
	}

	void OnDestroy()
	{
		if (s_instance != this) return;
		s_instance = null;
		if (m_bInitialized) SteamAPI.Shutdown();
	}
}
