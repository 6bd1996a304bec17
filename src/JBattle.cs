/*
 * Runs a real-time duel between the Player and Foe units, with a time gauge that fills on the
 * player's turn and drains on the foe's. Each strike costs action points and starts a timer. When
 * the timer runs out, UnitFirstHits compares the attacker's and defender's guards to decide a
 * wound, a block or nothing. Quick blocks add rage tokens and raise a clash meter, which can open
 * a paused contest decided by key mashing. Update drives all of this each frame, turning keys into
 * JoyButtons codes and scheduled foe marks into FoeMachine calls. Damage goes to local HP copies,
 * which are written back to the units only in EndFight after the loot screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A fighter's guard or strike. FoeMachine reads (int)G-1 as the move code, so RAISE, MID, LOW and
/// SPLL are the codes 0 to 3.
/// </summary>
public enum GUARD { NONE, RAISE, MID, LOW, SPLL, RET };

public class JBattle : MonoBehaviour {

	public Text Msg; 
	public Unit Player;
	public Unit Foe;

	
	//Battle Specs
	public class BattleSpecs{
		/// <summary>
		/// Per-side points. Spending lowers them, and Update adds AP over time and rage on quick
		/// blocks. Limit clamps both values, but it runs only at turn ends, so AP can pass 6 during
		/// a turn.
		/// </summary>
		public int RageTokens;
		public int AP;
		
		internal BattleSpecs() {
			AP=4;
			RageTokens=1;
		}
		
		/// <summary>
		/// Clamps each value into 0..6. For example, AP -1 becomes 0 and AP 8 becomes 6.
		/// </summary>
		public void Limit() {
			AP = Min(6, Max(AP,0));
			RageTokens = Min(6, Max(RageTokens,0));
		}
	}
	
	private BattleSpecs PlayerBS;
	private BattleSpecs FoeBS;
	
	/// <summary>
	/// Seconds into the round. It rises on the player's turn and falls on the foe's. Passing
	/// MaxTime ends the player's turn and dropping below 0 ends the foe's turn.
	/// </summary>
	private float TimeGauge;
	private float APGrow;
	public float MaxTime;
	private float MaxPause;
	public float MaxPauseDefault;

	private int MaxAttacks;
	private bool isPlayerTurn;
	private bool isPaused;

	private float PlayerRageGrow;
	private float FoeRageGrow;

	private bool isPlayerFient;
	
	private GUARD PlayerG;
	private GUARD FoeG;
	
	private int points;
	
	public Image TimeBar;
	public Image PHPBar;
	public Image FHPBar;
	public APRTBars Aprtbar;
	public Image PauseBar;
	public Image LastHitBar;
	public Image RageBar;

	private List <string> MessagesList;
	
	public GameObject PlayerActionMark;
	public GameObject FoeActionMark;

	public GameObject SidePanel;
	public GameObject LootScreen;
	
	public Text ResText;
	public Text RageCountText;

	/// <summary>
	/// Foe schedule markers from GenFoeActions. Second is the gauge time the attack fires at, and t
	/// holds the FoeDNA move code.
	/// </summary>
	private List <Triplet<GameObject,float>> AttackTimeMarks;
	private List <Triplet<GameObject,float>> PrepareTimeMarks;
	private int ComboCount;

	/// <summary>
	/// A pair of values plus an int tag t, which is 0 unless the three-argument constructor is
	/// used.
	/// </summary>
	public class Triplet<T1,T2>
	{
		internal Triplet(T1 f, T2 s)
		{
			First = f;
			Second = s;
			t = 0;
		}
		internal Triplet(T1 f, T2 s, int TT)
		{
			First = f;
			Second = s;
			t = TT;
		}
		public T1 First { get; set; }
		public T2 Second { get; set; }
		public int t { get; set; }
	}

	private float PlayerDefSpeed;
	private float FoeDefSpeed;
	
	public ParticleSystem WoundPS;

	public ParticleSystem WaistedPS;
	public ParticleSystem WaistedPSFoe;
	public ParticleSystem BlockPS;
	public ParticleSystem BleedPS;
	public ParticleSystem SpellPS;
	
	/// <summary>
	/// Static helpers, used by the nested BattleSpecs.Limit and by MaxAttacks in InitBattle.
	/// </summary>
	public static int Min(int a, int b) {
		if (a<=b) 
			return a;
		else 
			return b;
	}
	
	public static int Max(int a, int b) {
		if (a>=b) 
			return a;
		else 
			return b;
	}

	/// <summary>
	/// Sums x rolls of Random.Range(1,7), whose int upper bound is exclusive, so each roll is 1..6.
	/// With x of 0 it returns 0.
	/// </summary>
	private int xdy(int x=1,int y=6) {
		int o=0;
		for (int i=0;i<x;i++) {
			o=o+Random.Range(1,7);
		}
		return o;
	}	
		
	private float PlayerTiming, FoeTiming;
	private float attspan;
	
	Triplet<GameObject,float> MarkNum;

	private float PlayerAction=0f;
	private float FoeAction=0f;

	/// <summary>
	/// Copied from the foe in InitBattle. It picks the FoeDNA pattern and MaxAttacks, and sets the
	/// flags passed to the marks and the AP/rage bar.
	/// </summary>
	private int CR;
	private int[] FoeDNA;
		
	private float BlockState;
	public bool isOver;
	private bool isEndScreen;
	float Pause;
	float RageQTE;
	/// <summary>
	/// Working HP. All damage lands here, the bars divide by 4, and EndFight copies the values back
	/// to Player.HP and Foe.HP.
	/// </summary>
	private int PHP, FHP;
	
	public GameObject BluntMark;
	public GameObject RageToken;
	public GameObject DragButton;
	private Sequence PlayerSeq,FoeSeq;
	
	/// <summary>
	/// Tears down the fight and writes the HP back to the units. DOTween.KillAll(true) completes
	/// tweens before killing them, so the jumps and slides finish in their end positions. It runs
	/// from the loot sequence's callback or from F5.
	/// </summary>
	public void EndFight() {
		WoundPS.Stop(true,ParticleSystemStopBehavior.StopEmittingAndClear);
		WaistedPS.Stop(true,ParticleSystemStopBehavior.StopEmittingAndClear);
		WaistedPSFoe.Stop(true,ParticleSystemStopBehavior.StopEmittingAndClear);
		BlockPS.Stop(true,ParticleSystemStopBehavior.StopEmittingAndClear);
		BleedPS.Stop(true,ParticleSystemStopBehavior.StopEmittingAndClear);
		Player.AnmPlay("ResetAll");
		Foe.AnmPlay("ResetAll");
		Player.HP = PHP;
		Foe.HP = FHP;
		PlayerBS.RageTokens = 0;
		FoeBS.RageTokens = 0;
		TimeGauge = 0;
		Foe.ParentBack();
		Player.ParentBack();
		KillActions(AttackTimeMarks);
		KillActions(PrepareTimeMarks);
		DOTween.KillAll(true);
		isOver = true;
	}
	
	//isPaused
	private void SetPause(float T, bool isShowCurtain=false) {
			if (T>0) {
				isPaused=true;
			} else {
				isPaused=false;
			}
			
			MaxPause = T;
			Pause = T;

			if (isShowCurtain) {
				SidePanel.transform.DOMoveY(0f,0.30f);
			} else {
				SidePanel.transform.DOMoveY(19f,0.30f);
			}
	}
	

	
	/// <summary>
	/// Settles gold and items, then shows the result. A lost fight hands a third of the player's
	/// gold to the foe with integer division, so 100 gp costs 33. A won fight moves all of the
	/// foe's gold and every item with its count to the player.
	/// </summary>
	private void LootScreenSide() {

		
		isPaused = true;
		
		int GoldResult;
		
		if (PHP<=0) {
			ResText.text = Foe.Name + " wins.";
			GoldResult = Player.GetGold();
			GoldResult = GoldResult/3;
			ResText.text = ResText.text+"\n-"+GoldResult+"gp";
			Player.RemoveGold(GoldResult);
			Foe.AddGold(GoldResult);
		} else {
			GoldResult = Foe.GetGold();
			ResText.text = "Player wins!";
			ResText.text = ResText.text+"\n+"+GoldResult+"gp";
			
			foreach (string item in Foe.GetItems()) {
				ResText.text+="\n "+item;
				int count=Foe.GetCount(item);
				Foe.RemoveItem(item,count);
				Player.SpawItem(item,count);
			}
			
			Player.AddGold(GoldResult);
			Foe.RemoveGold(GoldResult);
		}
		



		 // A 120 s pause drives the paused bars. The sequence slides the screen in, waits Pause-10
		 // = 110 s, slides it out and then calls EndFight.
		 Pause = 120f;
		 MaxPause = 120f;
		Sequence LootScreenSeq = DOTween.Sequence();
		LootScreenSeq.Append(LootScreen.transform.DOMoveX(-3f,0.30f));
		LootScreenSeq.AppendInterval(Pause-10f);
		LootScreenSeq.Append(LootScreen.transform.DOMoveX(19f,0.30f));
		LootScreenSeq.AppendCallback(EndFight);
		LootScreenSeq.Play();
	}
	
	/// <summary>
	/// Snapshots the HP and resets the round. MaxAttacks is max(CR-1,1), so CR 1 or 2 gives 1
	/// attack and CR 4 gives 3. RebuildDNA must run after MaxAttacks is set. lasthitdelta starts at
	/// MaxTime, meaning no recent input. SetPause(0) unpauses play and hides the panel.
	/// </summary>
	public void InitBattle() {
		isPaused=true;
		isPlayerTurn=true;
		
		PHP = Player.HP;
		FHP = Foe.HP;
		
		isOver = false;
		
		ComboCount = 0;
		PlayerAction=0;
		FoeAction=0;
		TimeGauge=0f;
		CR = Foe.JU.CR;

		MaxAttacks = Max(CR-1,1);
		RebuildDNA();
	
		
		PauseBar.fillAmount=0f;
		

		
		// The 0.5 s attack window also sets both animation speeds and both strike timers.
		attspan=.5f;
		
		Foe.SetAnimSpeed(attspan);
		Player.SetAnimSpeed(attspan);
		PlayerTiming = attspan;
		FoeTiming = attspan;
		lasthitdelta = MaxTime;
		isEndScreen=false;
		SetPause(0,false);
	}
	
	
	
	/// <summary>
	/// Fills the first MaxAttacks entries with move codes chosen by CR. CR 1 always gives 1, CR 2
	/// gives 1 or 3, CR 3 gives 2..4, and CR 4 gives 0..4. FoeMachine turns code 4 into a random
	/// 0..3. Any other CR leaves the entries as they were. The array made in Start is reused rather
	/// than reallocated.
	/// </summary>
	private void RebuildDNA() {
		
		if (FoeDNA==null) {
			FoeDNA = new int[MaxAttacks];
		}
		
		for (int i=0;i<MaxAttacks;i++) {
		 	switch (CR) {
		 		case 1:
		 		FoeDNA[i]=1;
		 		break;
		 		
		 		case 2:
		 		FoeDNA[i] = (Random.Range(0,2))*2 + 1;
		 		break;
		 		
		 		case 3:
		 		FoeDNA[i] = (Random.Range(0,3)) + 2;
		 		break;
		 		
		 		case 4:
		 		FoeDNA[i] = (Random.Range(0,5));
		 		break;
		 	}
		}
	}
	
	/// <summary>
	/// True puts the fighters in player-turn positions and false in foe-turn positions, each with a
	/// 0.2 s hop. It also clears both guards and action timers, so a strike in flight is not
	/// resolved after the swap.
	/// </summary>
	private void SwapSide(bool isRight=true) {

		if (isRight) {
		Player.transform.DOJump(new Vector3(-1.5f,0),0.30f,1,0.20f);
		Foe.transform.DOJump(new Vector3(2.5f,0),0.30f,1,0.20f);
		} else {
		Player.transform.DOJump(new Vector3(-2.5f,0),0.30f,1,0.20f);
		Foe.transform.DOJump(new Vector3(1.5f,0),0.30f,1,0.20f);
		
		}
		
		PlayerG=GUARD.NONE;
		FoeG=GUARD.NONE;
		PlayerAction=0;
		FoeAction=0;
	}
	
	/// <summary>
	/// The isEndScreen latch opens the loot screen only once, even if HP keeps dropping.
	/// </summary>
	public void CheckDeath() {

		if (PHP<=0 || FHP<=0) {
			if (!isEndScreen) {isEndScreen=true;LootScreenSide();TimeGauge=0;}
		}
	}
	
	/// <summary>
	/// Compares guards for whoever's turn it is. For example, a player RAISE against a foe MID
	/// returns 1. A defender in RET, or an attacker with NONE or RET, returns 2. Matching guards
	/// block and return 0. If that block comes within attspan of the last input, the defender gains
	/// a rage token and QTEThres gains 0.4. Either way, both guards and timers are cleared.
	/// </summary>
	private int UnitFirstHits() {
		
		int result=2;
		
		//2 - nothing happened
		//0 - blocked
		//1 - Foe Hit
		//-1 - Player Hit
		
		GUARD AG; //AttackingGuard
		GUARD DG; //DefendingGuard
		
		if (isPlayerTurn) {
				AG = PlayerG;
				DG = FoeG;
		} else {
				DG = PlayerG;
				AG = FoeG;
		}
		
		if (DG!=GUARD.RET) {
			if (AG!=GUARD.NONE && AG!=GUARD.RET) {
				if (AG!=DG) {
					if (isPlayerTurn) result=1; else result=-1;
				} else {
					if (lasthitdelta<attspan) {
						if (isPlayerTurn) {
							FoeBS.RageTokens++;
						} else {
							PlayerBS.RageTokens++;
						}
						QTEThres+=0.4f;
					}
					
					
					bool isPlayerDual = false;
					bool isFoeDual = false;
					result=0;
					
					if (FoeBS.RageTokens>2) { 
						isFoeDual = true;
					}
					
					if (PlayerBS.RageTokens>2) {
						isPlayerDual = true;
					}
					
					// A clash needs both sides above 2 tokens and a meter of at least 0.7. For
					// example, two quick blocks give 0.8, minus the decay of 0.1 per second.
					if (isPlayerDual && isFoeDual && QTEThres>=0.7f) {
						QTEThres = 0f;
						UpfillText("Block&Clash");
						SetPause(MaxPauseDefault, true);
						RageQTE = MaxPauseDefault*0.5f;
						result = 0;
					}
					
					// The block spark is placed at the height of the defender's guard, and a
					// matched SPLL gets no spark.
					if (isPlayerDual || isFoeDual) {
						if (!BlockPS.isPlaying) {
						if (DG==GUARD.RAISE) {
							BlockPS.transform.localPosition = new Vector3(0,100f,0);
							BlockPS.Play();
						}
						
						if (DG==GUARD.MID) {
							BlockPS.transform.localPosition = new Vector3(0,70f,0);
							BlockPS.Play();
						}
						
						if (DG==GUARD.LOW) {
							BlockPS.transform.localPosition = new Vector3(0,5f,0);
							BlockPS.Play();
						}
						}
					}
				
				}
			}
		}
		
		
		PlayerG = GUARD.NONE;
		FoeG = GUARD.NONE;
		
		PlayerAction=0;
		FoeAction=0;
		
		return result;
		
	}
	

	
	// Use this for initialization
	void Start () {
		CR = 1;
		isPaused = false;
		isPlayerTurn = true;
		isEndScreen=false;
		TimeGauge = 0;
		FoeDNA = new int[10];
		MessagesList = new List <string>();
		AttackTimeMarks = new List <Triplet<GameObject,float>>();
		PrepareTimeMarks = new List <Triplet<GameObject,float>>();
		
		PlayerBS = new BattleSpecs();
		FoeBS = new BattleSpecs();
		
		InitBattle();
	}
	
	/// <summary>
	/// Destroys every marker object, empties the list, then completes and kills both sequences.
	/// </summary>
	void KillActions(List <Triplet<GameObject,float>> LL) {
		foreach (Triplet<GameObject,float> item in LL) {
			Destroy(item.First);
		}
		LL.Clear();
		FoeSeq.Kill(true);
		PlayerSeq.Kill(true);
	}
	
	
	/// <summary>
	/// Schedules N = min(MaxAttacks, foe AP) attacks in evenly spaced slots. tgap is MaxTime/(N+1),
	/// and slots start at tgap/2. For MaxTime 6 and N 2, tgap is 2 and the marks sit at 1 and 3.
	/// Each marker starts hidden and carries its FoeDNA code in t.
	/// </summary>
	void GenFoeActions(List <Triplet<GameObject,float>> LL, GameObject M) {
		int N = Mathf.Min(MaxAttacks,FoeBS.AP);
		float tgap = MaxTime/(N+1);
		float tbias=tgap*0.5f;
		
		// Pixels per gauge second, so gauge 0 maps to x -200 and MaxTime maps to x 200. For
		// MaxTime 6 this is about 66.7.
		float MarkGap = 200*2/MaxTime;
		
		for (int i=0;i<N;i++) {
			
			float dtt = tgap*Random.Range(.700f,1f);
			
			GameObject cc = Instantiate(M);
			cc.transform.parent = M.transform.parent;
			cc.transform.localScale = new Vector3(1,1,1);
			
			TimeMarker cc_ptr = cc.GetComponent<TimeMarker>();
			
			cc_ptr.SetBar(tbias*MarkGap-200+attspan*MarkGap*0.5f,attspan/MaxTime,FoeDNA[i],(CR<4));
			
			cc.SetActive(false);
			Triplet<GameObject,float> ccc = new Triplet<GameObject,float>(cc, tbias, FoeDNA[i]);
			LL.Add(ccc);
			tbias=tbias+tgap;
		}
	}
	
	
	
	void ReducePlayerHP() {
		UpfillText("Player Wounded");
		PHP--;
		if (PHP<=2 && !BleedPS.isPlaying) {
			BleedPS.Play();
		}
		CheckDeath();
	}
	
	void ReduceFoeHP() {
		UpfillText(Foe.Name + " Wounded");
		FHP-=1;
		CheckDeath();
	}
	
	
	void ClearLog() {
		MessagesList.Clear();
		Msg.text = string.Empty;
	}
	
	/// <summary>
	/// Keeps only the last five messages and rewrites the text with the newest at the bottom.
	/// </summary>
	void UpfillText(string sm) {
		Msg.text = string.Empty;
		MessagesList.Add(sm);
		while (MessagesList.Count>5) {
			MessagesList.RemoveAt(0);
		}
		
		foreach (string xn in MessagesList) {
			Msg.text = Msg.text + xn+"\n";
		}
	}
	
	/// <summary>
	/// Converts a guard to a move code with (int)G-1. NONE gives -1, which hits default, and RET
	/// gives 4, which becomes a random move. Update passes the player's guard here, so the foe
	/// copies it and blocks.
	/// </summary>
	void FoeMachine(GUARD G) {
		FoeMachine((int)G - 1);
	}
	
	/// <summary>
	/// Each move costs 2 AP (raise, low, spell) or 1 AP (mid, code 5). With too little AP, FoeG and
	/// FoeAction stay unchanged. lasthitdelta resets on every call, and the default case sets NONE
	/// at no cost.
	/// </summary>
	public void FoeMachine(int i) {
		if (i==4) i = Random.Range(0,4);
		lasthitdelta = 0;
		switch (i) {
			//Raising
			case 0:
			if (FoeBS.AP >= 2){
				FoeBS.AP = FoeBS.AP-2;
				FoeG = GUARD.RAISE;
				FoeAction =FoeTiming;
				Foe.AnmPlay("ZornHau");
			}
			break;
			
			//Mid
			case 1:
			if (FoeBS.AP >= 1){
				FoeBS.AP = FoeBS.AP-1;
				FoeG = GUARD.MID;
				FoeAction =FoeTiming;
				Foe.AnmPlay("MitHau");
			}
			break;
			
			//Low
			case 2:
			if (FoeBS.AP >= 2){
				FoeBS.AP = FoeBS.AP-2;
				FoeG = GUARD.LOW;
				FoeAction =FoeTiming;
				Foe.AnmPlay("UnterHau");
			}
			break;
			
			//Spell
			case 3:
			if (FoeBS.AP >= 2){
				FoeBS.AP = FoeBS.AP-2;
				FoeG = GUARD.SPLL;
				FoeAction = FoeTiming;
				Foe.AnmPlay("MitHau");
				SpellPS.Play();
			}
			break;
			
			//Bashed
			case 5:
			if (FoeBS.AP >= 1){
				FoeBS.AP = FoeBS.AP-1;
				FoeG = GUARD.RET;
				FoeAction = FoeTiming;
				BlockState = FoeDefSpeed;
				Foe.AnmPlay("isB");
			}
			break;
			
			//None
			default:
			FoeG = GUARD.NONE;
			FoeAction = FoeTiming;
			Foe.AnmPlay("isB");
			break;
		}
		
		if (FoeBS.AP<=2) {
			WaistedPSFoe.Play();
		}
		
	}
	
	/// <summary>
	/// Drops a mark at the current gauge position and pushes the gauge forward by 1.5 ×
	/// PlayerTiming + T. With the 0.5 s timing that is 0.75 s plus T.
	/// </summary>
	void AddPlayerAction(int i, float T=0) {
		float MarkGap = 200*2/MaxTime;
		
		GameObject cc = Instantiate(PlayerActionMark);
		cc.transform.parent = PlayerActionMark.transform.parent;
		cc.transform.localScale = new Vector3(1,1,1);
		
		cc.transform.localPosition = new Vector3(TimeGauge*MarkGap-200,0,0);
		
		Triplet<GameObject,float> ccc = new Triplet<GameObject,float>(cc, TimeGauge,i);
		
		
		PrepareTimeMarks.Add(ccc);

		TimeGauge = TimeGauge + PlayerTiming*1.5f + T;
	} 
	
	/// <summary>
	/// Spending a token adds MaxPause/0.3. For example, with MaxPause 3 it adds 10, which at once
	/// passes the 2.7 threshold for a trample.
	/// </summary>
	public void UseRage() {
		if (PlayerBS.RageTokens>0) {
			RageQTE = RageQTE + MaxPause/0.3f;
			PlayerBS.RageTokens--;
		}
	}
	
	/// <summary>
	/// Seconds since the last move input. Each JoyButtons and FoeMachine call sets it to 0, and
	/// Update snaps it to MaxTime once it passes attspan.
	/// </summary>
	private float lasthitdelta;
	
	/// <summary>
	/// Clash meter shown on LastHitBar. Each quick block adds 0.4, Update caps it at 1, and it
	/// decays by 0.1 per second.
	/// </summary>
	private float QTEThres;

	/// <summary>
	/// Code 0 raises for 2 AP, 1 mids for 1 AP, 2 lows for 2 AP and 3 defends (RET) for 1 AP. Each
	/// of these needs the previous strike timer to have run out. Code 5 mashes during a pause, 6
	/// opens a pause and 99 ends the turn. Codes 5, 99 and any others also fall to default, which
	/// clears the player's guard.
	/// </summary>
	public void JoyButtons(int i){
		
		
		
		lasthitdelta=0;
		
		if (isPlayerTurn && i==99) EndPlayerTurn();
		if (isPaused && i==5) RageQTE=RageQTE+0.15f;
		
		switch (i) {
			//Raising
			case 0:
			if (PlayerBS.AP>=2 && PlayerAction<=0){
				PlayerBS.AP = PlayerBS.AP-2;
				PlayerAction = PlayerTiming;
				PlayerG=GUARD.RAISE;
				Player.AnmPlay("ZornHau");
			}
			break;
			
			//Mid
			case 1:
			if (PlayerBS.AP>=1 && PlayerAction<=0){
				PlayerBS.AP = PlayerBS.AP-1;
				PlayerG=GUARD.MID;
				PlayerAction = PlayerTiming;
				Player.AnmPlay("MitHau");
			}
			break;
			//Low
			case 2:
			if (PlayerBS.AP>=2 && PlayerAction<=0){
				PlayerBS.AP = PlayerBS.AP-2;
				PlayerG=GUARD.LOW;
				PlayerAction = PlayerTiming;
				Player.AnmPlay("UnterHau");
			}
			break;
			//Defend
			case 3:
			if (PlayerBS.AP>=1 && PlayerAction<=0){
				PlayerBS.AP = PlayerBS.AP-1;
				PlayerG=GUARD.RET;
				PlayerAction = PlayerTiming;
				Player.AnmPlay("isB");
			}
			break;
			
			case 6:
			//Other action
			SetPause(MaxPauseDefault, true);
			break;
			
			//None
			default:
			PlayerG=GUARD.NONE;
			Player.AnmPlay("isB");

			break;
		}
		
		if (PlayerBS.AP<=2) {
			WaistedPS.Play();
		}
	}
	
	/// <summary>
	/// Caps the gauge at MaxTime so the foe's turn drains down from the top.
	/// </summary>
	private void EndPlayerTurn() {
		if (TimeGauge>=MaxTime) {
			TimeGauge = MaxTime;
		}
		isPlayerTurn=false;
		ClearLog();
		FoeBS.Limit();
		PlayerBS.Limit();
		SwapSide(false);
	}
	
	/// <summary>
	/// At CR 3 and above the foe's moves are rerolled each round. New marks are built from the
	/// foe's current AP before the gauge restarts at 0.
	/// </summary>
	private void EndFoeTurn() {
		if (CR>2) RebuildDNA();
		isPlayerTurn=true;
		ClearLog();
		KillActions(AttackTimeMarks);
		GenFoeActions(AttackTimeMarks,FoeActionMark);
		TimeGauge = 0;
		FoeBS.Limit();
		PlayerBS.Limit();
		SwapSide(true);
	}

	// Update is called once per frame
	void Update () {
		float dt = Time.deltaTime;
		
		// While paused, C mashes and X spends rage. Pause counts down and RageQTE decays at 0.5
		// per second. dt is zeroed so nothing else advances this frame.
		if (isPaused) {
		
			if (Input.GetKeyDown (KeyCode.C )){JoyButtons(5);}	
			
			if (Input.GetKeyDown (KeyCode.X )){UseRage();}
			float PausePerct = RageQTE/MaxPause;
			
			RageBar.color = new Color(1-PausePerct,PausePerct,0.10f);
			
			RageBar.fillAmount = RageQTE/MaxPause;
			
			PauseBar.fillAmount = Pause/MaxPause;
			
			RageCountText.text = "X"+PlayerBS.RageTokens;
			
			Pause = Pause - dt;
			
			RageQTE -= dt*0.5f;
			
			dt=0f;
			//Evaluate Input
			if (Pause<0) {
				
				FoeBS.RageTokens--;
				PlayerBS.RageTokens--;
				
				PauseBar.fillAmount =0f;
				isPaused=false;

				
				// Outcomes use fractions of MaxPause. With MaxPause 2, a RageQTE of 0.2 or less
				// wounds the player, 1.0 up to 1.8 is a block, and 1.8 or more wounds the foe.
				// Values between 0.2 and 1.0 change nothing.
				if (RageQTE<=0.2f) {
					ReducePlayerHP();
					if (PHP<=2 && !BleedPS.isPlaying) {
						BleedPS.Play();
					}
					WoundPS.transform.localPosition = new Vector3(-100,100f,0);
					WoundPS.Play();
					SwapSide(false);
					isPlayerTurn=false;
				}
				
				if (RageQTE>=MaxPause*.5f && RageQTE<MaxPause*0.9f) {
					isPlayerTurn=true;
					SwapSide(true);
					UpfillText("Blocked!");
				}
				
				if (RageQTE>=MaxPause*0.9f) {
					isPlayerTurn=true;
					SwapSide(true);
					UpfillText("Trampled!");
					WoundPS.transform.localPosition = new Vector3(100,100f,0);
					WoundPS.Play();
					ReduceFoeHP();
				}
				
				SetPause(isEndScreen ? Pause : 0,false);
				RageQTE = MaxPauseDefault*.5f;
				
			}
			
		} else {
		
			PlayerRageGrow=PlayerRageGrow + dt;
			FoeRageGrow=FoeRageGrow + dt;
			lasthitdelta = lasthitdelta+dt;

			if (QTEThres>0.0f) {
				if (QTEThres>1f) QTEThres=1f;
				QTEThres = QTEThres - dt*0.1f;
			}
			
			if (lasthitdelta>attspan) lasthitdelta = MaxTime;
			
			// Exactly six tokens costs that side 1 HP and empties its tokens.
			if (FoeBS.RageTokens == 6) {
				FHP--;
				FoeBS.RageTokens=0;
				CheckDeath();
			}

			if (PlayerBS.RageTokens == 6) {
				PHP--;
				PlayerBS.RageTokens=0;
				CheckDeath();
			}
			
			if (FoeAction>0) FoeAction-=dt;
			if (PlayerAction>0) PlayerAction-=dt;

			if (isPlayerTurn) {
				if (PHP>2 && BleedPS.isPlaying) {
					BleedPS.Stop();
				}
				TimeGauge+=dt;
				
				// APGrow is shared by both turns and grants a side 1 AP every MaxTime/3 seconds.
				APGrow+=dt;
				//gen new AP and reset it
				if (APGrow>MaxTime/3) {
					PlayerBS.AP++;
					
					if (PlayerBS.AP>2) {
						WaistedPS.Stop(true,ParticleSystemStopBehavior.StopEmittingAndClear);
					}
					APGrow = 0;
					
				}
				
				// The foe reacts in the second half of the player's strike, for example when
				// PlayerAction is between 0 and 0.25 with a 0.5 s timing. With at least 2 AP it
				// copies the player's guard, and with only 1 AP it defends (code 5).
				if (FoeAction <=0 && PlayerAction<(PlayerTiming/2) && PlayerAction>0) {
					if (FoeBS.AP>=2) {
						FoeMachine(PlayerG);
					} else if (FoeBS.AP>=1) FoeMachine(5);
				}
				
				// A hit keeps the turn with the player, while a block hands the turn to the foe.
				if (PlayerAction<0){
					int RT = UnitFirstHits();
					if (RT==1) {
						WoundPS.transform.localPosition = new Vector3(100,100f,0);
						WoundPS.Play();
						ReduceFoeHP();
					} else if (RT==0){
						PlayerRageGrow++;
						isPlayerTurn=false;
						SwapSide(false);
					} 
					
					PlayerG = GUARD.NONE;
				}
				
				// A marker appears once the gauge is within attspan past its time. Only markers
				// passed this way fire on the foe's turn, so ending the turn early at gauge 2
				// skips every mark after 2.
				foreach (Triplet <GameObject,float> item in AttackTimeMarks) {
					float T = TimeGauge-item.Second;
					if (T<attspan && T>=0) {
						item.First.SetActive(true);
					}
				}
				
			} else {
			
				
			
				TimeGauge-=dt;

				APGrow+=dt;
				//gen new AP and reset it
				if (APGrow>MaxTime/3) {
					FoeBS.AP++;
					if (FoeBS.AP>2) {
						WaistedPSFoe.Stop(true,ParticleSystemStopBehavior.StopEmittingAndClear);
					}
					APGrow = 0;
					
				}

				
				// A wound keeps the turn with the foe, while a block returns it to the player.
				if (FoeAction<0){
					
					int RT = UnitFirstHits();
					
					if (RT==-1) {
						PlayerRageGrow++;
						ReducePlayerHP();
						WoundPS.transform.localPosition = new Vector3(-100,100f,0);
						WoundPS.Play();

					} else if (RT ==0) {
						isPlayerTurn=true;
						SwapSide(true);
					}
					
					FoeG = GUARD.NONE;
				}
				
				// As the gauge drains back through a shown marker's window, the marker fires its
				// move code if the foe is idle. Once the gauge drops below the marker's time, it
				// is hidden.
				foreach (Triplet <GameObject,float> item in AttackTimeMarks) {
					if (item.First.activeSelf ) {
						float T = TimeGauge-item.Second;
						if (T<attspan && T>=0) {
							if (FoeAction<=0) {								
								FoeMachine(item.t);}
						}
						
						if (T<0) {
							item.First.SetActive(false);
						}
					}
				}
			}

			if (Input.GetKeyDown (KeyCode.RightArrow)) {
				JoyButtons(1);
			}
			
			if (Input.GetKeyDown (KeyCode.LeftArrow)) {
				JoyButtons(3);
			}
			
			if (Input.GetKeyDown (KeyCode.UpArrow)) {
				JoyButtons(0);
			}
			
			if (Input.GetKeyDown (KeyCode.DownArrow)) {
				JoyButtons(2);
			}

			if (Input.GetKeyDown (KeyCode.Z )) {
				JoyButtons(6);
			}
			
			if (Input.GetKeyDown (KeyCode.Space )) {
				JoyButtons(99);
			}
		}
		
		if (TimeGauge<0) {
			EndFoeTurn();
		}
		
		if (TimeGauge>MaxTime) {
			EndPlayerTurn();
		}
		
		if (Input.GetKeyDown (KeyCode.F5)) {
			EndFight();
			isOver = true;
			
		}
		
		// Resets AP, rage tokens and both HP values to 4.
		if (Input.GetKeyDown (KeyCode.F1)) {
			PlayerBS.AP = 4;
			PlayerBS.RageTokens = 4;
			FHP = 4;
			PHP = 4;
		}
		
		Aprtbar.UptData(FoeBS.RageTokens,PlayerBS.RageTokens,FoeBS.AP,PlayerBS.AP, (CR<3));
		LastHitBar.fillAmount = QTEThres;
		// The bars treat 4 HP as full, so 3 HP fills 0.75.
		PHPBar.fillAmount = PHP/4f;
		FHPBar.fillAmount = FHP/4f;
		TimeBar.fillAmount = TimeGauge/MaxTime;
	}
}
