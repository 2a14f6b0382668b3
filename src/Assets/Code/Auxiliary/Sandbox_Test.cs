/*
 * A test MonoBehaviour whose methods each exercise one feature in isolation. Start decodes a store
 * receipt and fills RTL text fields. Other coroutines run a three-step OAuth token flow, load
 * sprites through Addressables, stream numbered audio clips, and queue text-to-speech synthesis
 * for parsed questions. The only shared state is counter, used by PlayAudio, and _ready, which
 * gates SaveSoundFields. Nothing in Start calls the other routines, so each must be started on its
 * own.
 */
using Assets.Code.Player;
using Code.Core;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Code.Games.Trivia;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Assets.Code.Auxiliary {
	public class Sandbox_Test : MonoBehaviour
	{
		[SerializeField] SkeletonGraphic _emoji;
		[SerializeField] Image _image;
		[SerializeField] Avatar_Equipp _skel;
		[SerializeField] AudioSource _source;
		/// <summary>
		/// _q1 to _q7 receive question strings run through ChangeQuestionMarkPosition; _q8 is a
		/// plain TextMeshPro field that gets direction through isRightToLeftText.
		/// </summary>
		[SerializeField] RTLTMPro.RTLTextMeshPro _q1;
		[SerializeField] RTLTMPro.RTLTextMeshPro _q2;
		[SerializeField] RTLTMPro.RTLTextMeshPro _q3;
		[SerializeField] RTLTMPro.RTLTextMeshPro _q4;
		[SerializeField] RTLTMPro.RTLTextMeshPro _q5;
		[SerializeField] RTLTMPro.RTLTextMeshPro _q6;
		[SerializeField] RTLTMPro.RTLTextMeshPro _q7;
		[SerializeField] TMPro.TextMeshProUGUI _q8;
		/// <summary>
		/// Index of the next clip to stream; PlayAudio increments it after each request.
		/// </summary>
		private int counter;
		/// <summary>
		/// Handshake flag for SaveSoundFields: it is cleared before each synthesis and the loop
		/// waits for it to be true again.
		/// </summary>
		private bool _ready;

		/// <summary>
		/// Second step of the OAuth flow: posts an authorization code, as obtained after
		/// AskForCode, to the token endpoint to exchange it for tokens.
		/// </summary>
		private IEnumerator ReceiveAccessCode()
		{
			WWWForm form = new WWWForm();
			var url = "https://accounts.google.com/o/oauth2/token";
			form.headers.Add("Host", "oauth2.googleapis.com");
			form.headers["Content-Type"] = "application/x-www-form-urlencoded";
			form.AddField("grant_type", "authorization_code");
			form.AddField("code", "<AUTHORIZATION_CODE>");
			form.AddField("client_id", "<GOOGLE_CLIENT_ID>");
			form.AddField("client_secret", "<GOOGLE_CLIENT_SECRET>");
			form.AddField("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
			UnityWebRequest www = UnityWebRequest.Post(url, form);
			yield return www.SendWebRequest();
			// The response body is logged even on failure, because this branch only logs the error
			// and does not exit.
			if (www.isNetworkError || www.isHttpError)
			{
				Debug.Log(www.error);
			}
			Debug.LogError("www" + www.downloadHandler.text);
		}
		
		/// <summary>
		/// Third step: trades a stored refresh token for a new access token, using the same
		/// endpoint and error handling as ReceiveAccessCode.
		/// </summary>
		private IEnumerator ReceiveRefreshToken()
		{
			WWWForm form = new WWWForm();
			var url = "https://accounts.google.com/o/oauth2/token";
			form.headers.Add("Host", "oauth2.googleapis.com");
			form.headers["Content-Type"] = "application/x-www-form-urlencoded";
			form.AddField("grant_type", "refresh_token");
			form.AddField("client_id", "<GOOGLE_CLIENT_ID>");
			form.AddField("client_secret", "<GOOGLE_CLIENT_SECRET>");
			form.AddField("refresh_token", "<GOOGLE_REFRESH_TOKEN>");
			UnityWebRequest www = UnityWebRequest.Post(url, form);
			yield return www.SendWebRequest();
			if (www.isNetworkError || www.isHttpError)
			{
				Debug.Log(www.error);
			}
			Debug.LogError("www" + www.downloadHandler.text);
		}

		/// <summary>
		/// Parses a hex string into bytes, two characters per byte after removing spaces. For
		/// example, "ab 01" becomes "ab01", which gives 0xAB and 0x01. An odd length makes the
		/// final Substring run past the end and throw, and a non-hex pair throws a FormatException.
		/// </summary>
		static byte[] ConvertAppStoreTokenToBytes(string token)
		{
			token = token.Replace(" ", string.Empty);

			int index = 0;
			int tokenBytesIndex = 0;

			List<byte> tokenList = new List<byte>();

			while (index < token.Length)
			{
				tokenList.Add(System.Convert.ToByte(token.Substring(index, 2), 16));
				index += 2;
				++tokenBytesIndex;
			}

			return tokenList.ToArray();
		}

		void HandleEvent (Spine.TrackEntry trackEntry, Spine.Event e) {
			Debug.LogError("e.Data.Name" + e.Data.Name);
		}

		/// <summary>
		/// First step of the OAuth flow: requests the consent page for the androidpublisher scope
		/// with response_type=code.
		/// </summary>
		private IEnumerator AskForCode()
		{
			string url = "https://accounts.google.com/o/oauth2/auth?client_id=<GOOGLE_WEB_CLIENT_ID>&redirect_uri=https://www.studio.example&scope=https://www.googleapis.com/auth/androidpublisher&response_type=code";
			UnityWebRequest www = UnityWebRequest.Get(url);
			yield return www.SendWebRequest();

			if (www.isNetworkError || www.isHttpError)
			{
				Debug.Log(www.error);
			}
			Debug.LogError("www" + www.downloadHandler.text);
		}

		void Print(string text)
		{
			Debug.LogError(text);
		}

		IEnumerator Coolor()
		{
			yield return new WaitForSeconds(1f);
			Util.Colors.ChangeSolmevikColor(_skel.Avatar, "105");
		}

		/// <summary>
		/// Loads three sprites two seconds apart into the same Image. Each Completed callback
		/// overwrites _image.sprite, so the image shows whichever load finished last.
		/// </summary>
		IEnumerator LoadSprite()
		{
			yield return new WaitForSeconds(2f);
			string path = "Assets/Textures/NY/Addressables/london.png";
			Debug.LogError("path: " + path);
			Addressables.LoadAssetAsync<Sprite>(path).Completed += (handle) =>
			{
				_image.sprite = handle.Result;
				return;
			};

			yield return new WaitForSeconds(2f);
			// Builds a rank icon key from Globals.RANKS_PATH, for example RANKS_PATH +
			// "2_upgrade.png".
			path = Globals.RANKS_PATH + 2.ToString() + "_upgrade.png";
			Debug.LogError("path: " + path);
			Addressables.LoadAssetAsync<Sprite>(path).Completed += (handle) =>
			{
				_image.sprite = handle.Result;
				return;
			};

			yield return new WaitForSeconds(2f);
			path = "Assets/Textures/NY/Games/Trivia/Map/london.png";
			Debug.LogError("path: " + path);
			Addressables.LoadAssetAsync<Sprite>(path).Completed += (handle) =>
			{
				_image.sprite = handle.Result;
				return;
			};
		}

		/// <summary>
		/// The parameter shadows the counter field, so the URL uses the value captured when
		/// PlayAudio started the coroutine.
		/// </summary>
		private IEnumerator PlayAudioFromServer(int counter)
		{
			var url = "http://192.168.100.2/apps/taxiyork/questions/Roadblock/" + counter + "_q.ogg";
			// The using block disposes the request after the clip is read or the error is logged.
			using (var www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.OGGVORBIS))
			{
				yield return www.Send();
				
				if (www.isNetworkError || www.isHttpError)
				{
					Debug.Log(www.error);
				}
				else
				{
					AudioClip myClip = DownloadHandlerAudioClip.GetContent(www);
					_source.clip = myClip;
					_source.Play();
				}
			}
		}

		/// <summary>
		/// Requests the current index, then increments it, so successive calls fetch 0_q.ogg,
		/// 1_q.ogg, and so on.
		/// </summary>
		public void PlayAudio()
		{
			StartCoroutine(PlayAudioFromServer(counter));
			counter++;
		}

		/// <summary>
		/// Returns the hardware address of the first Ethernet interface that is up. If none
		/// matches, it returns an empty string.
		/// </summary>
		static string GetMacAddress()
		{
			string physical_address = "";

			NetworkInterface[] nice = NetworkInterface.GetAllNetworkInterfaces();

			foreach (NetworkInterface adaper in nice)
			{
				if (adaper.NetworkInterfaceType == NetworkInterfaceType.Ethernet && adaper.OperationalStatus == OperationalStatus.Up)
				{
					physical_address += adaper.GetPhysicalAddress().ToString();
					break;
				}
			}
			return physical_address;
		}

		void Bla()
		{
			string text = "$51020 - This picture was taken ;in ;the…$51048 - The family is having ;a… $51108 - The couple is looking at ;a…$51341 - The girl has a costume of  ;a…$51389 - Chips are a type of ;a…$50128 - I'm eating with my friends at the park today. We're having ;a…$51229 - The eggs are in ;a…$51330 - When you have a toothache, you must see ;a…$51331- The girl is playing inside ;a…$50944 - The train is running on ;a...$51254- To hang clothes in your closet, use ;a…$$254- I took my dog out for ;a…$$276 - My mother drives ;a new…$1026 - Blow the candles and make ;a…$1072 - You can light ;a…$247 - The weather is going to be cold today, I have to take ;a…$1136 - You can solve ;a…$1165 - A rabbit is smaller than ;a…$1166 - A dog is smaller than ;a…$1172 - The woman ordered ;a…$98 - I got an invitation ;to ;a…$886 - You write with ;a…$$960 - When your pet is sick, you take her ;to ;a…$$?$1197 - A house is ;a…$$1202 - A holiday ;is ;a…$1203 - You should make plans before you go ;on ;a…$1210 - A purse ;is ;a…$616 - My cat gave birth ;to ;a…$642 - Superman ;is ;a…$$952 - A young dog is ;a…$618 - My dog gave birth ;to ;a…";
			// Entries are separated by '$', so a run such as "$$" yields empty items, which the
			// check below skips.
			string[] datas = text.Split('$');
			List<QuestionAnswer> questionaireDatas = new List<QuestionAnswer>();

			Debug.LogError("list" + datas.Length);

			foreach (var item in datas)
			{
				if (!string.IsNullOrEmpty(item))
				{
					// Splits on '-' into id and text. An item like "?" has no hyphen and is
					// skipped. Only subData[1] is kept, so text after a second hyphen would be
					// lost, and an id that is not numeric makes int.Parse throw.
					string[] subData = item.Split('-');
					if (subData.Length < 2)
						continue;
					Debug.LogError("datas[0].Trim()" + subData[0].Trim());
					Debug.LogError("datas[1].Trim()" + subData[1].Trim());
					// A '|' in the text is turned into a double quote before the question is
					// stored.
					questionaireDatas.Add(new QuestionAnswer(int.Parse(subData[0].Trim()), subData[1].Trim().Replace("|", "\""), null, null, null, null, 0, 0, null, true, false));
				}
			}

			StartCoroutine(SaveSoundFields(questionaireDatas, SaveType.QuestionsOnly));
		}

		/// <summary>
		/// Synthesizes one question at a time. The count it logs can be compared with data.Count to
		/// confirm every item finished.
		/// </summary>
		private IEnumerator SaveSoundFields(List<QuestionAnswer> data, SaveType type)
		{
			int numberOfFilesCreated = 0;
			foreach (var item in data)
			{
				_ready = false;
				// The manager is looked up on every pass. If no Text_To_Speech_Manager exists in
				// the scene, this throws.
				FindObjectOfType<Text_To_Speech_Manager>().SynthesizeFiles(item.Id, Util.Text.FixSpeech(item.Question), -1);
				// The coroutine resumes only when _ready becomes true. Clearing it just above
				// stops a leftover true from skipping this wait.
				yield return new WaitUntil(() => _ready);
				numberOfFilesCreated = numberOfFilesCreated + 1;
			}
			Debug.LogError("Number of files created: " + numberOfFilesCreated);
			Debug.LogError("Number of Total Questions: " + data.Count);
		}

		void Start()
		{
			// Decodes a sample receipt JSON with MiniJson and reads two string fields by cast. A
			// missing key or a non-string value would throw here.
			var dict = UnityEngine.UDP.Common.MiniJson.JsonDecode("{\"Store\":\"AppleAppStore\",\"TransactionID\":\"1000000731267781\",\"Payload\":\"<APP_STORE_RECEIPT_PAYLOAD>\"}");
			var transactionID = (string)dict["TransactionID"];
			var payload = (string)dict["Payload"];
			Debug.LogError("transactionId" + transactionID);
			Debug.LogError("payload" + payload);
			// The Hebrew samples mix in Latin names, digits and English words, to show how
			// ChangeQuestionMarkPosition moves the trailing '?' in mixed-direction text.
			string q = "להתנתק מ Zorbix3945?";
			_q1.text = Util.Text.ChangeQuestionMarkPosition(q);

			string q2 = "להתנתק מ Zorbix?";
			_q2.text = Util.Text.ChangeQuestionMarkPosition(q2);

			string q3 = "להתנתק מ פלוני?";
			_q3.text = Util.Text.ChangeQuestionMarkPosition(q3);

			string q4 = "להתנתק מ ddfנשד?";
			_q4.text = Util.Text.ChangeQuestionMarkPosition(q4);

			string q5 = "האם להתנתק מ פלמוני50989?";
			_q5.text = Util.Text.ChangeQuestionMarkPosition(q5);

			string q6 = "disconnect from Zorb?";
			_q6.text = Util.Text.ChangeQuestionMarkPosition(q6);

			string q7 = "לאיזה מילה שייכת הקבוצה every day?";
			_q7.text = Util.Text.ChangeQuestionMarkPosition(q7);

			// _q8 is not an RTL component, so its text is set without conversion. It relies on
			// isRightToLeftText, and it also tests a newline and trailing space.
			_q8.text = "לאיזה מילה שייכת הקבוצה every Zorbix2?\nלאיזה 2 מילים שייכת הקבוצה brain fart? ";
			_q8.isRightToLeftText = true;
		}
	}

}
