/*
 * Boots the client. In Awake it reads channel options from the Android bridge, pushes the server
 * and API endpoints into shared static settings, loads saved login data and starts the login SDK.
 * In Start it starts the ad and tracking services. The sZYID channel id picks the branch in both
 * methods: the default value gets Partytrack, the reward and interstitial ad managers and its own
 * tracking code, while any other value sets both platform flags, opens a TalkingDataPlugin session
 * for that channel and may start the Yumi interstitial manager. Unity runs Awake before Start on
 * the same object, so Start always sees the parsed options.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;

using TGDataCommon;


public class FrontEnd : MonoBehaviour
{
    	//10젬 감소
		public const int INGAME_REVIVE_REQUIRED_GEM = 10;
		// 공유시 2골드 획득
		public const int SHARE_REWARD_GOLD = 2;
		//공유시 2골드 획득 , 일 , 주 제한 개수
		public const int SHARE_REWARD_GOLD_DAYLIMIT = 100;
		public const int SHARE_REWARD_GOLD_WEEKLIMIT = 500;

    	//쿠폰기능 ON/OFF
		public static bool IS_COUPON_OPEN = false;

    	//z.play
		public static string ALVARA_LOGIN_ID = "YOUR_ALVARA_APP_ID";
		public static string ALVARA_LOGIN_CHAN = "zy005";

    	//z.play governetamerika
		public static string ALVARA_GG_ID = "YOUR_ALVARA_GG_ID";
		public static string ALVARA_GG_CHAN = "zy005";

   		 //z.play promotion
   		public static string ALVARA_PROMO_APPKEY = "YOUR_ALVARA_PROMO_APPKEY";
   		public static string ALVARA_PROMO_SECRET = "YOUR_ALVARA_PROMO_SECRET";
   		public static string ALVARA_PROMO_CHAN = "zy005";


   		//AppsFlyer
   		public static string APPFLYER_KEY = "YOUR_APPSFLYER_DEV_KEY";
   		public static string APPFLYER_ID = "YOUR_APPSFLYER_APP_ID";

		//yumi_ad
		public static string YUMI_REWARDAD_UNITID = "YOUR_YUMI_UNIT_ID";
		public static string YUMI_REWARDAD_CHANID = "zy005";
		public static string YUMI_INTERST_UNITID = "YOUR_YUMI_UNIT_ID";
		public static string YUMI_INTERST_CHANID = "zy005";

   		//google analystics
   		public static string GA_TRACKING_CODE = "UA-XXXXXXXX-3";

		public static bool IS_ABROADPUBLISH = false;

		/// <summary>
		/// Replaced wholesale in Awake, so anything that reads it earlier sees only the class
		/// defaults.
		/// </summary>
		public static AndroidConnectChannelOptions CHANNELOPTIONS = new AndroidConnectChannelOptions();

    void Awake()
    {
		CHANNELOPTIONS = JsonUtility.FromJson<AndroidConnectChannelOptions>(_AndroidCallback.instance._GetAndroidConnectChannelOptions());
        // 젭 서버 연결, 네트워크매니저에 저장
		CLIENTSETTING.MASTERSERVER_ADDR					= 	CHANNELOPTIONS.sMASTERSERVER_ADDRESS;
		CLIENTSETTING.MASTERSERVER_PORT					= 	CHANNELOPTIONS.iMASTERSERVER_PORT;
		APIManager.APIURI 								= 	CHANNELOPTIONS.sAPISERVER_ADDRESS;	

        //yumi init
		YUMI_INTERST_UNITID 							= 	CHANNELOPTIONS.sYUMINTERAD;
		YUMI_INTERST_CHANID 							= 	CHANNELOPTIONS.sZYID;

		Debug.Log( Application.version );

        // --- load data ---
        UserData.LoadLoginData();

        // --- z.play login & init ---
		AlvaraHandler.InitAlvaraLogin(ALVARA_LOGIN_ID , ALVARA_LOGIN_CHAN , IS_ABROADPUBLISH );
		// For every channel except the default, both platform flags are forced true right after
		// InitAlvaraLogin.
		if( CHANNELOPTIONS.sZYID != "zw001")
		{
			AlvaraHandler.isInitPlatform = true;
			AlvaraHandler.isPlatformRequestCompleted = true;

			print("========================================================================================================");
			print(CHANNELOPTIONS.sZYID);
			TalkingDataPlugin.SessionStarted("YOUR_TALKINGDATA_APP_ID" , CHANNELOPTIONS.sZYID  ); //설정 시 app_channel(앱에 대한 TalkingDataadsChannel명)

			TalkingDataPlugin.SetExceptionReportEnabled(true);
		}

		//zw001 이면 기본 추적코드
		else
		{
			//google analystics
			GA_TRACKING_CODE							= 	"UA-XXXXXXXX-1";
		}


    }

    void Start()
    { 

		if( CHANNELOPTIONS.sZYID == "zw001" )
		{
			Partytrack.start(0, "YOUR_PARTYTRACK_APP_KEY");
		}


		if( CHANNELOPTIONS.sZYID != "zw001" )
		{
			// With no braces, only the Init call depends on the flag, so a non-default channel
			// with bCAN_YUMIINTERST_AD false starts no ad manager here.
			if( CHANNELOPTIONS.bCAN_YUMIINTERST_AD )
			AdYumiInterstitialManager.Init();
		}
		else
		{
			ADRewardManager.Init();
			AdInterstitialManager.Init();
		}
    }

}
