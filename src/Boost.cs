/*
 * Holds a screen's boost buttons and applies a boost to the board of whichever game mode
 * Settings.gameMode names. Buttons are found by scanning the children of boostGroup for a
 * BoostButton of the requested type, and the enable, price and text helpers act on that button.
 * boostActivated is the dispatch point. In the three level-based modes, Thunderstorm and Magnet
 * unlink the board while on and relink it when off, and Move buys three extra moves with gold. In
 * the Endless, BonusFifteen and MakeFifteen modes only Thunderstorm is handled.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using DG.Tweening;

public class Boost : MonoBehaviour{
	public static BoostType activeBoost;
	public GameObject boostGroup;

	/// <summary>
	/// Returns the first child of boostGroup that carries a BoostButton of the given type, or null
	/// if none matches. The setters and getBoostGold use the result directly, so calling them for a
	/// type with no button throws NullReferenceException.
	/// </summary>
	public BoostButton getBoostButton(BoostType type){
		foreach (Transform child in boostGroup.transform) {
			
			BoostButton button = child.GetComponent<BoostButton>();
			if(button!=null && button.type==type){
				return button;
			}
		}
		return null;
	}

	public void setBoostEnable(BoostType type,bool status){
		getBoostButton(type).setEnable(status);

	}

	public void setBoostGold(BoostType type,int gold){
		getBoostButton(type).setGold(gold);
	}

	public int getBoostGold(BoostType type){
		return getBoostButton(type).getGold();
	}

	public void setMoveBoostText(string text){
		getBoostButton(BoostType.Move).setMoveIconText(text);
	}

	public void SetPassiveAll(){
		// Children without a BoostButton are skipped. Each button's deactivation is started as its
		// own coroutine on this component, so all of them begin in the same frame.
		foreach (Transform child in boostGroup.transform) {
			if(child.GetComponent<BoostButton>()!=null){
				StartCoroutine(child.GetComponent<BoostButton>().setActive(false));
			}
		}
	}

	public void boostActivated(BoostType type,bool  status){
		if(Settings.gameMode == GameModes.Level){
			// Thunderstorm and Magnet are handled the same way: switching on removes the board's
			// connections and switching off rebuilds them.
			if(type==BoostType.Thunderstorm){
				if(status){
					LevelManager.instance.boardScript.removeConnection();
				}else{
					LevelManager.instance.boardScript.makeConnection();
				}
			}else if(type==BoostType.Magnet){
				if(status){
					LevelManager.instance.boardScript.removeConnection();
				}else{
					LevelManager.instance.boardScript.makeConnection();
				}
			}else if(type==BoostType.Move){
				// Move acts only when switched on; switching it off does nothing.
				if(!status){
					return;
				}
				// The price is read from the level manager's boost component, compared with the
				// gold count and then spent. For example, with 120 gold and a price of 100, 100 is
				// spent and 3 moves are added, leaving 20 gold.
				if(GoldManager.count()>=LevelManager.instance.boost.getBoostGold(BoostType.Move)){
					SoundManager.instance.PlaySound("magicSound");

					GoldManager.spend( LevelManager.instance.boost.getBoostGold(BoostType.Move) );
					LevelManager.instance.addMove(3);
					LevelManager.instance.updateGoldText();

					GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/moveCount").transform.DOPunchScale(new Vector3(0.5f,0.5f,0),1,5,1f);
					 StartCoroutine(getBoostButton(BoostType.Move).setActive(false));
				}else{
					// Without enough gold nothing is spent; a popup is shown and every button is
					// set passive, which also switches Move off.
					Settings.instance.showInAppPopup(Lang.instance.getKey("boost_no_enough_gold"));
					LevelManager.instance.boost.SetPassiveAll();
				}
			}
		}else if(Settings.gameMode == GameModes.Endless){
			if(type==BoostType.Thunderstorm){
				// When the manager's thunderstormMode flag is already set, thunderstormClicked is
				// called on the board before the connections are removed or rebuilt.
				if(EndlessManager.thunderstormMode){
					EndlessManager.instance.boardScript.thunderstormClicked();
				}
				if(status){
					EndlessManager.instance.boardScript.removeConnection();
				}else{
					EndlessManager.instance.boardScript.makeConnection();
				}
			}
		}else if(Settings.gameMode == GameModes.BonusFifteen){
			if(type==BoostType.Thunderstorm){
				if(BonusFifteenManager.thunderstormMode){
					BonusFifteenManager.instance.boardScript.thunderstormClicked();
				}
				if(status){
					BonusFifteenManager.instance.boardScript.removeConnection();
				}else{
					BonusFifteenManager.instance.boardScript.makeConnection();
				}
			}
		}else if(Settings.gameMode == GameModes.MakeFifteen){
			if(type==BoostType.Thunderstorm){
				if(MakeFifteenManager.thunderstormMode){
					MakeFifteenManager.instance.boardScript.thunderstormClicked();
				}
				if(status){
					MakeFifteenManager.instance.boardScript.removeConnection();
				}else{
					MakeFifteenManager.instance.boardScript.makeConnection();
				}
			}
		}else if(Settings.gameMode == GameModes.BonusFifteenLevel){
			// The two level-based fifteen modes repeat the Level branch against their own
			// managers.
			if(type==BoostType.Thunderstorm){
				if(status){
					BonusFifteenLevelManager.instance.boardScript.removeConnection();
				}else{
					BonusFifteenLevelManager.instance.boardScript.makeConnection();
				}
			}else if(type==BoostType.Magnet){
				if(status){
					BonusFifteenLevelManager.instance.boardScript.removeConnection();
				}else{
					BonusFifteenLevelManager.instance.boardScript.makeConnection();
				}
			}else if(type==BoostType.Move){
				if(!status){
					return;
				}
				if(GoldManager.count()>=BonusFifteenLevelManager.instance.boost.getBoostGold(BoostType.Move)){
					SoundManager.instance.PlaySound("magicSound");

					GoldManager.spend( BonusFifteenLevelManager.instance.boost.getBoostGold(BoostType.Move) );
					BonusFifteenLevelManager.instance.addMove(3);
					BonusFifteenLevelManager.instance.updateGoldText();

					GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/moveCount").transform.DOPunchScale(new Vector3(0.5f,0.5f,0),1,5,1f);
					 StartCoroutine(getBoostButton(BoostType.Move).setActive(false));
				}else{
					Settings.instance.showInAppPopup(Lang.instance.getKey("boost_no_enough_gold"));
					BonusFifteenLevelManager.instance.boost.SetPassiveAll();
				}
			}
		}else if(Settings.gameMode == GameModes.MakeFifteenLevel){
			if(type==BoostType.Thunderstorm){
				if(status){
					MakeFifteenLevelManager.instance.boardScript.removeConnection();
				}else{
					MakeFifteenLevelManager.instance.boardScript.makeConnection();
				}
			}else if(type==BoostType.Magnet){
				if(status){
					MakeFifteenLevelManager.instance.boardScript.removeConnection();
				}else{
					MakeFifteenLevelManager.instance.boardScript.makeConnection();
				}
			}else if(type==BoostType.Move){
				if(!status){
					return;
				}
				if(GoldManager.count()>=MakeFifteenLevelManager.instance.boost.getBoostGold(BoostType.Move)){
					SoundManager.instance.PlaySound("magicSound");

					GoldManager.spend( MakeFifteenLevelManager.instance.boost.getBoostGold(BoostType.Move) );
					MakeFifteenLevelManager.instance.addMove(3);
					MakeFifteenLevelManager.instance.updateGoldText();

					GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/moveCount").transform.DOPunchScale(new Vector3(0.5f,0.5f,0),1,5,1f);
					 StartCoroutine(getBoostButton(BoostType.Move).setActive(false));
				}else{
					Settings.instance.showInAppPopup(Lang.instance.getKey("boost_no_enough_gold"));
					MakeFifteenLevelManager.instance.boost.SetPassiveAll();
				}
			}
		}
	}
}
