/*
 * Runs a scenario playback scene. It reads the scenario script from the path the game data
 * supplies, converts it into an ordered list of script entries and steps through them as the
 * player taps or auto mode fires. Update drives a three-state sequence: INIT loads the script and
 * plays the first entry, DO advances on taps while consuming stamina, and EXIT moves on to the
 * next scenario or back home. playTalk dispatches each entry by its runtime type, and m_sCurAction
 * is the cursor shared by playTalk, go_label and the select handlers. Update also runs the
 * background swap by animating a material cutoff, and it blocks script progress until the swap
 * ends.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Torsato.Lib;

namespace Torsato.Adventure
{
	public class TalkSystem : MonoBehaviour
	{
		public bool IS_DEBUG;

		public TextController TextControllerCom;
		public TouchScreenCtrl TouchScreenCtrlCom;
		public Animator CameraAnim;
		public Animator TextFieldAnim;
		public CharaImgCtrl[] Charas;
		/// <summary>
		/// One-shot triggers that Update consumes. Setting one to true drives the matching animator
		/// bool for a single Update frame, after which it is reset.
		/// </summary>
		public bool SHAKE_TEXT_FIELD;
		public bool SHAKE_SCREEN;
		public bool TRANSFORM_EFFECT;

		public GameObject ArrowMarkObj;
		public GameObject AutoMarkObj;
		public GameObject SkipScreen;
		public UILabel SkipLbl;
		public GameObject CommandPnl;
		public GameObject HeaderContents;
		public GameObject LowerContents;
		public PopupController PopupControllerCom;
		public UITexture BackgourndTex;
		public UISprite AutoButtonSprite;
		public Material TransformScreenMt;
		public SoundManager SoundMngCom;
		public SelectWindowCtrl SelectWindowCtrlCom;
		public Animator CharaAnimatorCom;
		public EmotePlayer EmotePlayerCom;

		public TextAsset timeline;
		public TextAsset head_data;
		public TextAsset body_data_1;
		public TextAsset body_data_2;
		public TextAsset body_data_3;
		
		/// <summary>
		/// Update and the transition handlers advance this with ++, so the member order INIT, DO,
		/// EXIT is what sets the flow.
		/// </summary>
		public enum Squence
		{
			INIT,
			DO,
			EXIT
		}

		public enum AnimState
		{
			START,
			IN_L,
			IN_R,
			OUT_L,
			OUT_R,
			IN_FLOAT,
			OUT_FLOAT,
			SHAKE,
			POP,
			NOD,
			QUESTION_RIGHT,
			QUESTION_LEFT,
			ALL_OUT_FADE,
			JUMP,
			JUMP_DOUBLE,
			SWING,
			ACTIVE,
			DEACTIVE,
			SHAKE_TEXT,
			SHAKE_SCREEN,
			DOUBLE_TEXT,
			NONE
		}

		public NextStoryEffectCtrl NextStoryEffectCtrlCom;

		public bool DEBUG_SKIP;

		public string AdventureDataFileName = "story";
		public float ClickTime = 0.8f;
		public float SkipDelay = 0.3f;
		/// <summary>
		/// Seconds that auto mode waits after a text finishes before it advances.
		/// OnFinishTextAction arms it and the DO state counts it down.
		/// </summary>
		public float AutoModeNextDelay = 0.5f;
		/// <summary>
		/// Font size handed to every PlayText call for both dialogue and select prompts.
		/// </summary>
		public int TextFontSize = 30;

		string m_pDebugScenarioIndex = string.Empty;
		string m_pDebugLine = string.Empty;

		/// <summary>
		/// The debug overlay needs both the game data and the parsed scenario. It is hidden while a
		/// popup whose name contains the DebugPopup name is open. The line readout shows the cursor
		/// against the entry count.
		/// </summary>
		void OnGUI()
		{
			if (IS_DEBUG || GameDataManager.CurrentServer == GameDataManager.eServer.DEV_SERVER)
			{
				if (m_pGameData == null || m_pCurAdventureData == null)
				{
					return;
				}

				if (PopupController.CurrentPopup == null
				    || (PopupController.CurrentPopup != null
				    && PopupController.CurrentPopup.name.IndexOf(PopupController.ePopup.DebugPopup.ToString()) == -1))
				{
					GUI.Box(new Rect(0, 0, 170, 320), "DEBUG MENU");
					GUI.Label(new Rect(10, 20, 150, 100), string.Format("route : {0}\nscenario : {1}\nline : {2} / {3}\nenergy : {4}\ngood feeling : {5}"
					                                                    , m_pGameData.route_id
					                                                    , m_pGameData.scenario_index
					                                                    , m_sCurAction
					                                                    , m_pCurAdventureData.ScriptDatas.Count
					                                                    , m_pGameData.tap_stamina
					                                                    , m_pGameData.good_feeling));

					if (GUI.Button(new Rect(10, 190, 150, 50), "debug popup"))
					{
						System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
						hashtable.Add("talk_system", this);
						// The debug popup receives this instance under "talk_system". Its close
						// callback reloads the scenario through OnChangeLanguage.
						PopupController.CallPopup(PopupController.ePopup.DebugPopup, hashtable, OnChangeLanguage);
					}
					
					if (GUI.Button(new Rect(10, 250, 150, 50), DEBUG_SKIP ? "skip off" : "skip on"))
					{
						DEBUG_SKIP = !DEBUG_SKIP;
					}
				}
			}
		}
		
		/// <summary>
		/// Subscribing here and unsubscribing in OnDisable keeps a disabled instance from reloading
		/// on language changes.
		/// </summary>
		void OnEnable()
		{
			CommonResourceManager.Instance.ChangeLanguage += OnChangeLanguage;
		}

		void OnDisable()
		{
			CommonResourceManager.Instance.ChangeLanguage -= OnChangeLanguage;
		}

		void OnApplicationPause(bool isPause)
		{
			if (isPause)
			{
				if (TimeManager.Instance != null)
				{
					TimeManager.Instance.SetDisableTimer();
				}
			}
			else
			{
				if (TimeManager.Instance != null)
				{
					TimeManager.Instance.SetEnableTimer();
				}
			}
		}

		/// <summary>
		/// Rereads and reconverts the scenario for the current path, then replays from the saved
		/// action_index rather than from the live cursor. If action_index is 12 and the script has
		/// 10 entries, the cursor clamps to 10 and playTalk returns false without playing anything.
		/// </summary>
		void OnChangeLanguage()
		{
			string path = m_pGameData.GetScenarioPath();
			string scenario = File.ReadAllText(path);

			AdventureData tmpAdventureData = new AdventureData();
			tmpAdventureData.script = scenario;
			
			m_pCurAdventureData = tmpAdventureData;
			m_pCurAdventureData.ScriptConvert_NewFormat();
			
			m_sTalkNum = m_pCurAdventureData.ScriptDatas.Count;
			m_sCurAction = m_pGameData.action_index;
			if (m_sCurAction > m_pCurAdventureData.ScriptDatas.Count)
			{
				m_sCurAction = m_pCurAdventureData.ScriptDatas.Count;
			}

			playTalk(false);
		}

		void Awake()
		{
			// Without game data nothing here can run, so the scene is swapped for home before any
			// component is initialized.
			if (GameDataManager.GameDatas == null)
			{
				Debug.Log("game data manager is null.");
				Application.LoadLevel("home");
				return;
			}
			
			m_pGameData = GameDataManager.GameDatas;
			
			PopupControllerCom.Initialize(null);
			m_eSeq = Squence.INIT;
			TextControllerCom.Initialize(this);
			TextControllerCom.TextActionFnish += OnFinishTextAction;

			ArrowMarkObj.SetActive(false);
			AutoMarkObj.SetActive(false);

			SelectWindowCtrlCom.gameObject.SetActive(false);
			m_bIsSelectWindow = false;

			TransformScreenMt.mainTexture = CommonResourceManager.GetTexture("resource/texture/adventure/transform_screen.png");
			// A cutoff of 0 is the resting value. loadBgTexture raises it to 1 to start a
			// transition.
			TransformScreenMt.SetFloat("_Cutoff", 0);

			SoundMngCom.Initialize();

			// If the prologue is unread and the route version list contains "2", the extra
			// resource set "2" is loaded up front.
			if (m_pGameData.read_prologue == false && m_pGameData.route_version_up_list.Contains("2"))
			{
				AdditionalResourceLoader.Instance.Load("2", true);
			}

			NextStoryEffectCtrlCom.AnimEnd = OnNextStoryEffectEnd;
			NextStoryEffectCtrlCom.gameObject.SetActive(false);
		}

		void Update()
		{
			// Keyboard shortcuts: Space fakes a tap, R recovers 300 stamina through the game data
			// manager, and T adds 100 tap stamina directly.
			if (Input.GetKeyDown(KeyCode.Space))
			{
				TouchScreenCtrlCom.IsTouch = true;
			}

			if (Input.GetKeyDown(KeyCode.R))
			{
				GameDataManager.RecoveryStamina(300, true);
			}

			if (Input.GetKeyDown(KeyCode.T))
			{
				m_pGameData.tap_stamina += 100;
			}

			TimeManager.Instance.UpdateTime();

			// This frame's delta, shared by the fade and by the voice and auto-mode timers below.
			m_fTime = Time.deltaTime;

			// Background swap. The cutoff falls from 1 at 1.5 per second, taking about 0.67 s, and
			// the texture is swapped when it reaches 0. It then rises at 2 per second, taking 0.5
			// s, back to 1, and all three flags are cleared. The early return keeps the script
			// from advancing mid-transition.
			if (m_bBgChange && m_bBgLoadEnd)
			{
				float cutoff = TransformScreenMt.GetFloat("_Cutoff");

				if (m_bBgChangeReverce)
				{
					cutoff += m_fTime * 2;
				}
				else
				{
					cutoff -= m_fTime * 1.5f;

					if (cutoff <= 0)
					{
						m_bBgChangeReverce = true;
						cutoff = 0;

						BackgourndTex.mainTexture = m_pNextBgImage;
						if (m_pNextBgImage != null)
						{
							BackgourndTex.width = m_pNextBgImage.width;
							BackgourndTex.height = m_pNextBgImage.height;
						}

						// Runs right after the swap, so the previous background is no longer
						// referenced by the texture widget.
						Resources.UnloadUnusedAssets();
					}
				}

				TransformScreenMt.SetFloat("_Cutoff", cutoff);

				if (m_bBgChangeReverce && cutoff >= 1)
				{
					m_bBgChange = false;
					m_bBgChangeReverce = false;
					m_bBgLoadEnd = false;
				}

				return;
			}

			// Still waiting for the loader callback, so the rest of Update is held back until the
			// texture arrives.
			if(m_bBgChange)
			{
				return;
			}
			
			// Previous-frame shakes are cleared before new ones are read. As a result a trigger
			// holds its animator bool true for exactly one frame.
			if (m_bShakeTextField)
			{
				TextFieldAnim.SetBool("DoShake", false);
				m_bShakeTextField = false;
			}
			if (m_bShakeScreen)
			{
				CameraAnim.SetBool("DoShakeH", false);
				m_bShakeScreen = false;
			}
			
			if (SHAKE_TEXT_FIELD)
			{
				SHAKE_TEXT_FIELD = false;
				TextFieldAnim.SetBool("DoShake", true);
				m_bShakeTextField = true;
			}
			if (SHAKE_SCREEN)
			{
				SHAKE_SCREEN = false;
				CameraAnim.SetBool("DoShakeH", true);
				m_bShakeScreen = true;
			}
			
			switch (m_eSeq)
			{
			case Squence.INIT:
				// m_bInit makes this block run once per entry into INIT. OnTransEffectCenter
				// clears it to load the next scenario.
				if (m_bInit == false)
				{
					m_bInit = true;

					if(IS_DEBUG)Debug.Log("INIT");

					string path = m_pGameData.GetScenarioPath();
					string scenario = string.Empty;

					if (File.Exists(path))
					{
						scenario = File.ReadAllText(path);
					}
					else
					{
						// A missing file only raises a message popup. The empty script then yields
						// zero entries, so playTalk returns false at once.
						System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
						hashtable.Add("message_text", string.Format("There is no scenario {0}.", m_pGameData.scenario_index));
						PopupController.CallPopup(PopupController.ePopup.MessagePopup, hashtable, null);
					}

					AdventureData tmpAdventureData = new AdventureData();
					tmpAdventureData.script = scenario;
					
					m_pCurAdventureData = tmpAdventureData;
					m_pCurAdventureData.ScriptConvert_NewFormat();
					
					m_sTalkNum = m_pCurAdventureData.ScriptDatas.Count;
					m_sCurAction = m_pGameData.action_index;
					if (m_sCurAction > m_pCurAdventureData.ScriptDatas.Count)
					{
						m_sCurAction = m_pCurAdventureData.ScriptDatas.Count;
					}

					// Runs only on the first load for this component. It restores the last
					// background and BGM and asks the server for share and invite counts. Later
					// scenarios reached from EXIT skip it.
					if (m_bFirstLoad == false)
					{
						m_bFirstLoad = true;

						loadBgTexture(m_pGameData.prev_bg_file_name);
						if (m_pGameData.prev_bgm_file_name != string.Empty)
						{
							SoundManager.Instance.PlayBgm(m_pGameData.prev_bgm_file_name);
						}

						{
							GameObject obj = new GameObject("share check");
							ServerRequest serverRequestCom = obj.AddComponent<ServerRequest>();
							serverRequestCom.ApiCallback += OnServerRequestCallback;
							serverRequestCom.SetParam(ServerRequest.eApi.share_show, new WWWForm(), true, true, false);
						}
						
						if (GameDataManager.InviteFlag)
						{
							GameObject obj = new GameObject("invite check");
							ServerRequest serverRequestCom = obj.AddComponent<ServerRequest>();
							serverRequestCom.ApiCallback += OnServerRequestCallback;
							serverRequestCom.SetParam(ServerRequest.eApi.invite_show, new WWWForm(), true, true, false);
						}
					}
					
					playTalk(false);
					
					// Moves to DO once the first entry is playing.
					m_eSeq++;
				}
				break;
			case Squence.DO:
				if (DEBUG_SKIP)
				{
					// Debug skip fakes a tap every frame, so each text is completed and then
					// advanced without input.
					TouchScreenCtrlCom.IsTouch = true;
				}

				m_fPlayVoiceTimer -= m_fTime;
				
				// In auto mode the whole Update returns early until the delay armed by
				// OnFinishTextAction has run out.
				if (m_bAutoMode)
				{
					m_fAutoModeNextTimer -= m_fTime;
					
					if (m_fAutoModeNextTimer > 0)
					{
						return;
					}
				}
				
				if (m_bIsSelectWindow)
					return;
				
				if (TextControllerCom.IsPlay == false)
				{
					if (ArrowMarkObj.activeInHierarchy == false)
					{
						ArrowMarkObj.SetActive(true);
					}
					
					// The skip flag lets non-text entries chain on the next frame without a tap.
					if (TouchScreenCtrlCom.IsTouch || m_bSKip)
					{
						TouchScreenCtrlCom.IsTouch = false;
						
						// The tap is cleared before this check, so taps made while a popup or the
						// story effect is up are discarded.
						if(PopupController.IsCurrentPopup || m_bPlayNextStoryEffect)
							return;
						
						// With no stamina left on any route other than "1", the preview effect
						// plays instead of advancing. Clearing the skip flag leaves a pending
						// non-text entry waiting for a fresh tap.
						if (m_pGameData.tap_stamina <= 0 && m_pGameData.route_id != "1")
						{
							m_bPlayNextStoryEffect = true;
							StartCoroutine(this.playNextStoryEffect());

							m_bSKip = false;

							return;
						}
						
						// Stamina is charged only for real taps, not for automatic steps after
						// non-text entries.
						if (m_bSKip == false)
						{
							GameDataManager.ConsumeStamina(m_sCurAction, TextControllerCom.CurText);
						}
						m_bSKip = false;
						
						if(m_fPlayVoiceTimer > 0)
							return;
						
						// playTalk returns false only once the cursor has reached the end of the
						// script, which moves the sequence to EXIT.
						if(!playTalk(false))
						{
							m_eSeq++;
							if (IS_DEBUG) Debug.Log("EXIT");
						}
					}
				}
				else
				{
					if (TouchScreenCtrlCom.IsTouch)
					{
						TouchScreenCtrlCom.IsTouch = false;
						// While text is still playing, a tap goes to the text controller instead
						// of advancing the script.
						TextControllerCom.Enter();
					}
					else
					{
						if (ArrowMarkObj.activeInHierarchy == true)
						{
							ArrowMarkObj.SetActive(false);
						}
					}
				}
				break;
			case Squence.EXIT:
                // Auto mode needs no tap here, so it leaves the scenario straight away.
                if (TouchScreenCtrlCom.IsTouch || m_bAutoMode)
				{
					TouchScreenCtrlCom.IsTouch = false;

					if (ArrowMarkObj.activeInHierarchy == true)
					{
						ArrowMarkObj.SetActive(false);
					}

                    OnTransEffectCenter();
                }
				break;
			}
		}

		void LateUpdate()
		{
			// Runs after every Update and resets UnitState to 0, so any value set earlier in the
			// frame acts as a one-frame pulse.
			CharaAnimatorCom.SetInteger("UnitState", 0);
		}

		/// <summary>
		/// After 0.5 s, scans forward from the cursor for the next 3 text lines, with name
		/// placeholders filled in, and the first 2 character entries that have a non-empty anim
		/// name. Text entries are checked first and skip the character check. For entries text,
		/// chara, text, text, the texts are entries 1, 3 and 4 and the chara is entry 2. Slots left
		/// unfilled stay empty.
		/// </summary>
		System.Collections.IEnumerator playNextStoryEffect()
		{
			yield return new WaitForSeconds(0.5f);

			int sTextIndex = 0;
			int sCharaTexIndex = 0;

			string[] texts = { string.Empty, string.Empty, string.Empty };
			string[] charaFileNames = { string.Empty, string.Empty };

			for (int i=m_sCurAction; i<m_pCurAdventureData.ScriptDatas.Count; ++i)
			{
				if (sTextIndex == 3 && sCharaTexIndex == 2)
				{
					break;
				}

				if (sTextIndex < 3)
				{
					TextData data = m_pCurAdventureData.ScriptDatas[i] as TextData;

					if (data != null)
					{
						texts[sTextIndex] = data.text;

						if (texts[sTextIndex].IndexOf("%first_name%") != -1)
						{
							texts[sTextIndex] = texts[sTextIndex].Replace("%first_name%", GameDataManager.GameDatas.user_first_name);
						}

						if (texts[sTextIndex].IndexOf("%last_name%") != -1)
						{
							texts[sTextIndex] = texts[sTextIndex].Replace("%last_name%", GameDataManager.GameDatas.user_last_name);
						}

						sTextIndex++;

						continue;
					}
				}

				if (sCharaTexIndex < 2)
				{
					CharaData charaData = m_pCurAdventureData.ScriptDatas[i] as CharaData;

					if (charaData != null)
					{
						if (charaData.anim_name != string.Empty)
						{
							charaFileNames[sCharaTexIndex] = charaData.anim_name;
							sCharaTexIndex++;
						}
					}
				}
			}

			// Hides the command panel, header and character images while the effect plays.
			// OnNextStoryEffectEnd brings them back.
			CommandPnl.SetActive(false);
			HeaderContents.SetActive(false);

			foreach (CharaImgCtrl cic in Charas)
			{
				cic.ImgTex.enabled = false;
			}

			NextStoryEffectCtrlCom.StartEffect(charaFileNames, texts);

			SoundMngCom.PlayBgm(SoundManager.eBgm.NextStoryBgm);
		}

		bool playTalk(bool allDisplay, bool isBack = false)
		{
			// Going back subtracts 2: one step undoes the increment made after the previous entry
			// and the other moves back by one entry. The result is clamped at 0.
			if (isBack)
			{
				m_sCurAction -= 2;
				if (m_sCurAction < 0)
				{
					m_sCurAction = 0;
				}
			}
			else 
			{
				if (m_sCurAction >= m_sTalkNum)
				{
					return false;
				}
			}
			
			ScriptData scriptCom = m_pCurAdventureData.ScriptDatas[m_sCurAction];
			
			TextData textCom = scriptCom as TextData;
			// Text entries return without setting the skip flag, so the DO state waits for a tap.
			if (textCom != null)
			{
				TextControllerCom.PlayText(textCom, allDisplay, TextFontSize);
				m_sCurAction++;
				return true;
			}

			BgData bgCom = scriptCom as BgData;
			if (bgCom != null)
			{
				// The background reloads only when the file name changes. The name is stored as
				// prev_bg_file_name so a later first load can restore it.
				if (m_pCurBgData == null || m_pCurBgData.file_name != bgCom.file_name)
				{
					m_pCurBgData = bgCom;
					m_pGameData.prev_bg_file_name = bgCom.file_name;

					loadBgTexture(bgCom.file_name);
				}
			}
			else
			{
				AudioData audioCom = scriptCom as AudioData;
				if (audioCom != null)
				{
					audioCom.Execute(SoundMngCom);
				}
				else
				{
					CharaData charaCom = scriptCom as CharaData;
					if (charaCom != null)
					{
						charaCom.Execute(Charas[0], CharaAnimatorCom);
					}
					else 
					{
						SelectData selectCom = scriptCom as SelectData;
						if (selectCom != null)
						{
							// The select window flag makes the DO state return early until
							// OnClickSelectBtn clears it.
							m_bIsSelectWindow = true;
							SelectWindowCtrlCom.SetContentsData(selectCom);
							SelectWindowCtrlCom.gameObject.SetActive(true);
							
							TextControllerCom.PlayText(selectCom.GetTextData(), allDisplay, TextFontSize);
							
							m_sCurAction++;
							
							return true;
						}
						else
						{
							LoveSelectData loveSelectCom = scriptCom as LoveSelectData;
							// Neither the cursor nor the skip flag changes here. The popup's
							// ChoseRoute handler jumps through go_label, scanning from this entry.
							if (loveSelectCom != null)
							{
								System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
								hashtable.Add("select_data", loveSelectCom);
								TurningPointPopup popup = (TurningPointPopup)PopupController.CallPopup(m_pGameData.screen_portrait ? PopupController.ePopup.TurningPointPopup_Portrait : PopupController.ePopup.TurningPointPopup_Landscape, hashtable, null);
								popup.ChoseRoute += OnChoseLoveSelect;
								
								return true;
							}
							else
							{
								EffectData effectCom = scriptCom as EffectData;
								if (effectCom != null)
								{
									effectCom.Execute(this);
								}
								else
								{
									AlbumReleaseData releaseCom = scriptCom as AlbumReleaseData;
									if (releaseCom != null)
									{
										releaseCom.Execute();
									}
									else
									{
										NameEditData nameCom = scriptCom as NameEditData;
										if (nameCom != null) 
											nameCom.Execute();
										else
										{
											GoLabelData goCom = scriptCom as GoLabelData;
											if (goCom != null)
											{
												// go_label leaves the cursor one past the label. The
												// decrement cancels the shared increment below, so
												// the next entry played is the one just after the
												// label. With the label at 7, the cursor ends at 8.
												// Without the decrement it would end at 9 and skip
												// an entry.
												go_label(goCom.label_name);
												m_sCurAction--;
											}
											else
											{
												RouteEndData routeEndCom = scriptCom as RouteEndData;
												if (routeEndCom != null)
												{
													// Playback stops on this entry. OnRouteEnd runs when
													// the popup closes.
													System.Collections.Hashtable htable = new System.Collections.Hashtable();
													htable.Add("message_text", "next scenario\ncomming soon !!");
													PopupController.CallPopup(PopupController.ePopup.MessagePopup, htable, OnRouteEnd);
													
													return true;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// Every other entry type falls through here, including unrecognized ones. Each
			// advances the cursor and sets the skip flag so the next entry follows without a tap.
			m_sCurAction++;
			m_bSKip = true;
			
			return true;
		}

		void OnRouteEnd()
		{
			// Route "1" counts as the prologue. A config value of -1 suppresses the matching LTV
			// event.
			if (m_pGameData.route_id == "1")
			{
				m_pGameData.read_prologue = true;

				if (GameConfig.fox_ltv_tutorial_clear != -1)
				FoxPlugin.sendLtv(GameConfig.fox_ltv_tutorial_clear);
			}
			else
			{
				if (GameConfig.fox_route_end != -1)
				FoxPlugin.sendLtv(GameConfig.fox_route_end);
			}

			GameDataManager.SaveData();
			Application.LoadLevel("Home");
		}

		/// <summary>
		/// Restores the UI hidden by playNextStoryEffect and resumes the saved BGM. If the review
		/// flag is set, the review popup reopens this method on close after the flag is cleared.
		/// That second pass then shows the energy popup.
		/// </summary>
		void OnNextStoryEffectEnd()
		{
			CommandPnl.SetActive(true);
			HeaderContents.SetActive(true);

			foreach (CharaImgCtrl cic in Charas)
			{
				cic.ImgTex.enabled = true;
			}

			m_bPlayNextStoryEffect = false;

			if (m_pGameData.prev_bgm_file_name != string.Empty)
			{
				SoundManager.Instance.PlayBgm(m_pGameData.prev_bgm_file_name);
			}

			if (GameDataManager.ReviewPopupFlag)
			{
				PopupController.CallPopup(PopupController.ePopup.ReviewPopup, null, OnNextStoryEffectEnd);

				GameDataManager.ReviewPopupFlag = false;
			}
			else
			{
				PopupController.CallPopup(PopupController.ePopup.EnergyDisappearedPopup, null, null);
			}
		}

		void OnServerRequestCallback(ServerRequest.eApi apiType, JSONObject json)
		{
			// A null response is ignored.
			if (json == null)
			{
				return;
			}
			
			switch(apiType)
			{
			case ServerRequest.eApi.invite_show:
				{
					int inviteCount = (int)json["count"].n;
					if (inviteCount > 0)
					{
						// The reward scales with the count. For example, 3 invites at 10 energy
						// each recover 30. The server is then told the reward was received.
						int tmpEnergy = GameDataManager.InviteRecoveryEnergy * inviteCount;
						GameDataManager.RecoveryStamina(tmpEnergy, false);
						
						GameObject obj = new GameObject("invite received");
						ServerRequest serverRequestCom = obj.AddComponent<ServerRequest>();
						serverRequestCom.ApiCallback += OnServerRequestCallback;
						
						serverRequestCom.SetParam(ServerRequest.eApi.invite_received, new WWWForm(), true, true, false);

						Hashtable hashtable = new Hashtable();
						hashtable.Add("message_text", string.Format("{0}\n{1}"
						                                            , string.Format(CommonResourceManager.GetLabelText("label_invite_text"), inviteCount)
						                                            , string.Format(CommonResourceManager.GetLabelText("label_stamina_recovery"), tmpEnergy)));
						PopupController.CallPopup(PopupController.ePopup.MessagePopup, hashtable, null);
					}
				}
				break;
			case ServerRequest.eApi.share_show:
				{
					int shareCount = (int)json["count"].n;
					if (shareCount > 0)
					{
						int tmpEnergy = GameDataManager.ShareRecoveryEnergy * shareCount;
						GameDataManager.RecoveryStamina(tmpEnergy, false);
						
						GameObject obj = new GameObject("share received");
						ServerRequest serverRequestCom = obj.AddComponent<ServerRequest>();
						serverRequestCom.ApiCallback += OnServerRequestCallback;
						
						serverRequestCom.SetParam(ServerRequest.eApi.share_received, new WWWForm(), true, true, false);

						Hashtable hashtable = new Hashtable();
						hashtable.Add("message_text", string.Format("{0}\n{1}"
						                                            , string.Format(CommonResourceManager.GetLabelText("label_share"), shareCount)
						                                            , string.Format(CommonResourceManager.GetLabelText("label_stamina_recovery"), tmpEnergy)));
						PopupController.CallPopup(PopupController.ePopup.MessagePopup, hashtable, null);
					}
				}
				break;
			case ServerRequest.eApi.invite_received:
				break;
			case ServerRequest.eApi.share_received:
				break;
			}
		}

		/// <summary>
		/// Sets the cutoff to 1 and raises the change flag, which freezes script progress until the
		/// load callback arrives. An empty name completes immediately with a null texture. The fade
		/// then shows whatever m_pNextBgImage already holds.
		/// </summary>
		void loadBgTexture(string fileName)
		{
			TransformScreenMt.SetFloat("_Cutoff", 1);
			m_bBgChange = true;
			m_bBgLoadEnd = false;

			if (fileName == string.Empty)
			{
				OnLoadEndBackgournd(0, null);
			}
			else 
			{
				// Each call creates its own loader object.
				GameObject obj = new GameObject("bg loader");
				ResourceLoader loader = obj.AddComponent<ResourceLoader>();
				loader.TextureLoadEnd += OnLoadEndBackgournd;
				loader.Load(ResourceLoader.eResourceType.texture, fileName);
			}
		}

		void OnChoseLoveSelect(TurningPointPopup.eTurningPoint turningpoint, Select select)
		{
			go_label(select.jump_label);
		}

		void OnLoadEndBackgournd(int seqId, Texture2D tex)
		{
			// A null texture keeps the earlier image. m_bBgLoadEnd is still set so the fade can
			// finish.
			if (tex != null)
			{
				m_pNextBgImage = tex;
			}

			m_bBgLoadEnd = true;
		}

		void OnFinishTextAction()
		{
			// In auto mode a finished text fakes a tap and arms the delay. The DO state acts on
			// that tap only after the delay expires.
			if (m_bAutoMode)
			{
				TouchScreenCtrlCom.IsTouch = true;
				m_fAutoModeNextTimer = AutoModeNextDelay;
			}
		}

		private void OnTransEffectCenter()
		{
			// The EXIT guard makes this run once. The increment moves the sequence past EXIT, so
			// no Update case matches while the scene loads or until it is reset to INIT.
			if (m_eSeq == Squence.EXIT)
			{
				m_eSeq++;
				
				if (IS_DEBUG)
				{
					Debug.Log("story end...");
				}
				
				JSONObject scenarioJson = GameDataManager.RouteList[m_pGameData.route_id]["scenario"];
				// With 5 scenarios in the route, index 5 gives 6, which is greater than 5. The
				// index then wraps to 1 and the player returns home.
				int nextScenarioIndex = m_pGameData.scenario_index + 1;
				
				// 현재 진행할 시나리오가 없다면 처음부터 다시...
				if (nextScenarioIndex > scenarioJson.list.Count)
				{
					if (m_pGameData.route_id == "1")
					{
						m_pGameData.read_prologue = true;

						if (GameConfig.fox_ltv_tutorial_clear != -1)
						FoxPlugin.sendLtv(GameConfig.fox_ltv_tutorial_clear);
					}
					else
					{
						if (GameConfig.fox_route_end != -1)
						FoxPlugin.sendLtv(GameConfig.fox_route_end);
					}
					
					m_pGameData.scenario_index = 1;
					m_pGameData.action_index = 0;
					
					GameDataManager.SaveData();
					Application.LoadLevel("Home");
				}
				else
				{
					m_pGameData.scenario_index = nextScenarioIndex;
					m_pGameData.action_index = 0;
					
					GameDataManager.SaveData();
					
					// Clearing m_bInit and returning to INIT makes the next Update load and play
					// the new scenario in this same scene.
					m_sCurAction = 0;
					m_eSeq = Squence.INIT;
					m_bInit = false;
				}
			}
		}

		private void OnTransEffectEnd()
		{
			if (m_eSeq == Squence.INIT)
			{
				m_eSeq++;
				if (IS_DEBUG)
				{
					Debug.Log("DO");
				}
			}
		}

		public void OnClickSelectBtn(GameObject obj)
		{
			string strName = obj.name;
			// The button name must contain "SelectBtn". The first 9 characters are stripped and
			// the rest is parsed, so "SelectBtn2" selects choice index 1.
			if (strName.IndexOf("SelectBtn") == -1)
			{
				return;
			}
			
			string numStr = strName.Remove(0, 9);
			int num = int.Parse(numStr);
			
			// playTalk already advanced past the select entry, so that entry sits at cursor minus
			// 1.
			SelectData selectCom = m_pCurAdventureData.ScriptDatas[m_sCurAction-1] as SelectData;
			string label = selectCom.GetLabel(num-1);
			go_label(label);
			
			SelectWindowCtrlCom.gameObject.SetActive(false);
			m_bIsSelectWindow = false;
			
			// The fake tap makes the DO state play the entry after the jump label on the next
			// frame.
			TouchScreenCtrlCom.IsTouch = true;
			
			m_pGameData.good_feeling += selectCom.GetGoodFeeling(num-1);
		}

		/// <summary>
		/// Scans forward from the cursor, including the current entry, and counts every inspected
		/// entry. The cursor ends one past the matching label. If the label is missing, the cursor
		/// ends at the entry count and playback finishes.
		/// </summary>
		void go_label(string label)
		{
			LabelData labelCom = null;
			
			for (int i=m_sCurAction; i<m_pCurAdventureData.ScriptDatas.Count; ++i)
			{
				++m_sCurAction;
				
				labelCom = m_pCurAdventureData.ScriptDatas[i] as LabelData;
				
				if (labelCom != null && labelCom.label_name == label)
				{
					break;
				}
			}
		}

		bool m_bShakeScreen;
		bool m_bShakeTextField;

		AdventureData m_pCurAdventureData;
		
		Squence m_eSeq;
		/// <summary>
		/// Index of the next entry playTalk will run. It is also handed to ConsumeStamina.
		/// </summary>
		int m_sCurAction;

		int m_sTalkNum;
		
		bool m_bInit;
		
		bool m_bAutoMode = false;
		
		float m_fPlayVoiceTimer = 0;
		float m_fAutoModeNextTimer = 0;
		AnimatorStateInfo m_pCurAnim;
		
		bool m_bIsSelectWindow;

		bool m_bBgChange;
		bool m_bBgLoadEnd;

		BgData m_pCurBgData;

		/// <summary>
		/// Set after non-text entries so the DO state advances without a tap or a stamina charge.
		/// </summary>
		bool m_bSKip;

		/// <summary>
		/// False while the old background fades out and true while the new one fades in.
		/// </summary>
		bool m_bBgChangeReverce;

		GameData m_pGameData;

		bool m_bPlayNextStoryEffect;
		bool m_bFirstLoad;

		float m_fTime = 0;
		/// <summary>
		/// Texture shown at the midpoint of the next swap. It keeps its last value when a load
		/// yields null.
		/// </summary>
		Texture2D m_pNextBgImage;
	}
}
