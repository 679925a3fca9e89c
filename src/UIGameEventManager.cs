/*
 * Relays UI actions to the rest of the game through static events. Each public instance method
 * checks whether its paired static event has any subscribers and, if so, invokes it, passing its
 * argument through when it takes one. Because the events are static, every instance of this
 * component shares the same handler lists, so a handler subscribed once hears calls from any
 * instance. Listeners add themselves with += and remove themselves with -=, and a static event
 * keeps each handler referenced until it is removed. No other state is kept, and no call order is
 * required between the methods.
 */
using UnityEngine;

/// <summary>
/// Derives from MonoBehaviour but defines no Unity message methods such as Awake or Update, so it
/// does nothing until one of its public methods is called.
/// </summary>
public class UIGameEventManager : MonoBehaviour {
    /// <summary>
    /// Raised by SysPause. It is null while no handler is subscribed, which is why every raiser
    /// here tests for null before invoking.
    /// </summary>
    public static event System.Action onSysPause;

    /// <summary>
    /// Can be called on any instance, since the event it raises belongs to the class rather than to
    /// the instance.
    /// </summary>
    public void SysPause()
    {
        // Handlers run synchronously, in the order they were added, before this method returns. If
        // one throws, the handlers after it are skipped and the exception reaches the caller.
        if (onSysPause != null)
        {
            onSysPause();
        }
    }

    /// <summary>
    /// This event and the next three are separate lists from onSysPause, so a handler on onSysPause
    /// is not called when SysPauseSettings runs.
    /// </summary>
    public static event System.Action onSysPauseSettings;

    public void SysPauseSettings()
    {
        if (onSysPauseSettings != null)
        {
            onSysPauseSettings();
        }
    }

    public static event System.Action onSysPauseSaveGame;

    public void SysPauseSaveGame()
    {
        if (onSysPauseSaveGame != null)
        {
            onSysPauseSaveGame();
        }
    }

    public static event System.Action onSysPauseReportError;

    public void SysPauseReportError()
    {
        if (onSysPauseReportError != null)
        {
            onSysPauseReportError();
        }
    }

    public static event System.Action onSysPauseMainMenu;

    public void SysPauseMainMenu()
    {
        if (onSysPauseMainMenu != null)
        {
            onSysPauseMainMenu();
        }
    }

    /// <summary>
    /// The two map events are independent of each other, and a handler wanting both must subscribe
    /// to each.
    /// </summary>
    public static event System.Action onSysArchMap;

    public void SysArchMap()
    {
        if (onSysArchMap != null)
        {
            onSysArchMap();
        }
    }

    public static event System.Action onSysIslandMap;

    public void SysIslandMap()
    {
        if (onSysIslandMap != null)
        {
            onSysIslandMap();
        }
    }

    public static event System.Action onSysCharProfile;

    public void SysCharProfile()
    {
        if (onSysCharProfile != null)
        {
            onSysCharProfile();
        }
    }

    /// <summary>
    /// Carries the item string exactly as given. The manager does not check it, so null or empty
    /// strings reach handlers unchanged.
    /// </summary>
    public static event System.Action<string> onItemInfo;

    /// <summary>
    /// For example, with two handlers subscribed, ItemInfo("sword") calls both with "sword", first
    /// the one added first.
    /// </summary>
    public void ItemInfo(string item)
    {
        if (onItemInfo != null)
        {
            onItemInfo(item);
        }
    }

    public static event System.Action onCharProfileRatingInfo;

    public void CharProfileRatingInfo()
    {
        if (onCharProfileRatingInfo != null)
        {
            onCharProfileRatingInfo();
        }
    }

    /// <summary>
    /// Like onItemInfo, the clan string is passed on unchecked, including null.
    /// </summary>
    public static event System.Action<string> onCharProfileClanInfo;

    public void CharProfileClanInfo(string clan)
    {
        if (onCharProfileClanInfo != null)
        {
            onCharProfileClanInfo(clan);
        }
    }

    public static event System.Action onCharProfileAchivInfo;

    public void CharProfileAchivInfo()
    {
        if (onCharProfileAchivInfo != null)
        {
            onCharProfileAchivInfo();
        }
    }

    public static event System.Action onCharProfileTalentsInfo;

    public void CharProfileTalentsInfo()
    {
        if (onCharProfileTalentsInfo != null)
        {
            onCharProfileTalentsInfo();
        }
    }

    public static event System.Action onCharProfileSwitchCustom;

    public void CharProfileSwitchCustom()
    {
        if (onCharProfileSwitchCustom != null)
        {
            onCharProfileSwitchCustom();
        }
    }

    public static event System.Action onCharProfileSwitchInventory;

    public void CharProfileSwitchInventory()
    {
        if (onCharProfileSwitchInventory != null)
        {
            onCharProfileSwitchInventory();
        }
    }

    public static event System.Action onCharTalents;

    public void CharTalents()
    {
        if (onCharTalents != null)
        {
            onCharTalents();
        }
    }

    public static event System.Action onCharTalentsAccept;

    public void CharTalentsAccept()
    {
        if (onCharTalentsAccept != null)
        {
            onCharTalentsAccept();
        }
    }

    public static event System.Action onCharTalentsDecline;

    public void CharTalentsDecline()
    {
        if (onCharTalentsDecline != null)
        {
            onCharTalentsDecline();
        }
    }

    /// <summary>
    /// Raised by CharTalentsDonat. Subscribers must use this event name, which differs from the
    /// method's name by the missing s.
    /// </summary>
    public static event System.Action onCharTalentDonat;

    public void CharTalentsDonat()
    {
        if (onCharTalentDonat != null)
        {
            onCharTalentDonat();
        }
    }

    /// <summary>
    /// Raised by CharTalentsAdd. C# names are case sensitive, so subscribers must spell it
    /// onchartalentsAdd exactly.
    /// </summary>
    public static event System.Action onchartalentsAdd;

    public void CharTalentsAdd()
    {
        if (onchartalentsAdd != null)
        {
            onchartalentsAdd();
        }
    }

    public static event System.Action onCharTalentsRemove;

    public void CharTalentsRemove()
    {
        if (onCharTalentsRemove != null)
        {
            onCharTalentsRemove();
        }
    }

    public static event System.Action onCharPet;

    public void CharPet()
    {
        if (onCharPet != null)
        {
            onCharPet();
        }
    }

    public static event System.Action onCharPetChangeName;

    public void CharPetChangeName()
    {
        if (onCharPetChangeName != null)
        {
            onCharPetChangeName();
        }
    }

    public static event System.Action onCharPetAddLevel;

    public void CharPetAddLevel()
    {
        if (onCharPetAddLevel != null)
        {
            onCharPetAddLevel();
        }
    }

    /// <summary>
    /// Takes no argument, so handlers cannot tell from this call which slot was pressed.
    /// </summary>
    public static event System.Action onSlotButton;

    public void SlotButton()
    {
        if (onSlotButton != null)
        {
            onSlotButton();
        }
    }

    public static event System.Action onSysQuest;

    public void SysQuest()
    {
        if (onSysQuest != null)
        {
            onSysQuest();
        }
    }

    /// <summary>
    /// The quest events are separate from onSysQuest, so a handler on onSysQuest does not also hear
    /// a decline or a mission tab.
    /// </summary>
    public static event System.Action onCharQuestDecline;

    public void CharQuestDecline()
    {
        if (onCharQuestDecline != null)
        {
            onCharQuestDecline();
        }
    }

    public static event System.Action onCharQuestMissions;

    public void CharQuestMissions()
    {
        if (onCharQuestMissions != null)
        {
            onCharQuestMissions();
        }
    }

    public static event System.Action onCharQuestDailyMissions;

    public void CharQuestDailyMissions()
    {
        if (onCharQuestDailyMissions != null)
        {
            onCharQuestDailyMissions();
        }
    }

    public static event System.Action onCharQuestWeeklyMissions;

    public void CharQuestWeeklyMissions()
    {
        if (onCharQuestWeeklyMissions != null)
        {
            onCharQuestWeeklyMissions();
        }
    }

    /// <summary>
    /// Each statistic tab has its own event, and each one is raised only by its own method.
    /// </summary>
    public static event System.Action onCharStatistic;

    public void CharStatistic()
    {
        if (onCharStatistic != null)
        {
            onCharStatistic();
        }
    }

    public static event System.Action onCharStatisticOverral;

    public void CharStatisticOverral()
    {
        if (onCharStatisticOverral != null)
        {
            onCharStatisticOverral();
        }
    }

    public static event System.Action onCharStatisticQuests;

    public void CharStatisticQuests()
    {
        if (onCharStatisticQuests != null)
        {
            onCharStatisticQuests();
        }
    }

    public static event System.Action onCharStatisticPVP;

    public void CharStatisticPVP()
    {
        if (onCharStatisticPVP != null)
        {
            onCharStatisticPVP();
        }
    }

    public static event System.Action onCharStatisticSocial;

    public void CharStatisticSocial()
    {
        if (onCharStatisticSocial != null)
        {
            onCharStatisticSocial();
        }
    }

    public static event System.Action onCharAchievments;

    public void CharAchievments()
    {
        if (onCharAchievments != null)
        {
            onCharAchievments();
        }
    }

    public static event System.Action onCharAchievmentsOverall;

    public void CharAchievmentsOverall()
    {
        if (onCharAchievmentsOverall != null)
        {
            onCharAchievmentsOverall();
        }
    }

    public static event System.Action onCharAchievmentsQuests;

    public void CharAchievmentsQuests()
    {
        if (onCharAchievmentsQuests != null)
        {
            onCharAchievmentsQuests();
        }
    }

    public static event System.Action onCharAchievmentsPVP;

    public void CharAchievmentsPVP()
    {
        if (onCharAchievmentsPVP != null)
        {
            onCharAchievmentsPVP();
        }
    }

    public static event System.Action onCharAchievmentsSocial;

    public void CharAchievmentsSocial()
    {
        if (onCharAchievmentsSocial != null)
        {
            onCharAchievmentsSocial();
        }
    }

    /// <summary>
    /// The rating scopes raise separate events, so a handler showing ratings needs one subscription
    /// per scope it serves.
    /// </summary>
    public static event System.Action onCharRating;

    public void CharRating()
    {
        if (onCharRating != null)
        {
            onCharRating();
        }
    }

    public static event System.Action onCharRatingGlobal;

    public void CharRatingGlobal()
    {
        if (onCharRatingGlobal != null)
        {
            onCharRatingGlobal();
        }
    }

    public static event System.Action onCharRatingLocal;

    public void CharRatingLocal()
    {
        if (onCharRatingLocal != null)
        {
            onCharRatingLocal();
        }
    }

    public static event System.Action onCharRatingFriends;

    public void CharRatingFriends()
    {
        if (onCharRatingFriends != null)
        {
            onCharRatingFriends();
        }
    }

    /// <summary>
    /// The glossary categories follow after onBuy. Each is raised only by its own method.
    /// </summary>
    public static event System.Action onCharGlossary;

    public void CharGlossary()
    {
        if (onCharGlossary != null)
        {
            onCharGlossary();
        }
    }

    /// <summary>
    /// Separate from onShopBuy below. Buy and ShopBuy raise different events, so a handler on one
    /// does not run for the other.
    /// </summary>
    public static event System.Action onBuy;

    public void Buy()
    {
        if (onBuy != null)
        {
            onBuy();
        }
    }

    public static event System.Action onCharGlossaryAnimals;

    public void CharGlossaryAnimals()
    {
        if (onCharGlossaryAnimals != null)
        {
            onCharGlossaryAnimals();
        }
    }

    public static event System.Action onCharGlossaryPlants;

    public void CharGlossaryPlants()
    {
        if (onCharGlossaryPlants != null)
        {
            onCharGlossaryPlants();
        }
    }

    public static event System.Action onCharGlossaryResources;

    public void CharGlossaryResources()
    {
        if (onCharGlossaryResources != null)
        {
            onCharGlossaryResources();
        }
    }

    public static event System.Action onCharGlossaryEquipment;

    public void CharGlossaryEquipment()
    {
        if (onCharGlossaryEquipment != null)
        {
            onCharGlossaryEquipment();
        }
    }

    /// <summary>
    /// The backpack group mixes method prefixes. Subscribe by event name rather than guessing it
    /// from the method.
    /// </summary>
    public static event System.Action onSysBackpack;

    public void SysBackpack()
    {
        if (onSysBackpack != null)
        {
            onSysBackpack();
        }
    }

    public static event System.Action onCharBackpackWear;

    public void CharBackpackWear()
    {
        if (onCharBackpackWear != null)
        {
            onCharBackpackWear();
        }
    }

    /// <summary>
    /// Raised by SysBackpackDestroy, not by a method whose name matches the event. The same holds
    /// for onCharBackpackEat and onCharBackpackFilters below.
    /// </summary>
    public static event System.Action onCharBackpackDestroy;

    public void SysBackpackDestroy()
    {
        if (onCharBackpackDestroy != null)
        {
            onCharBackpackDestroy();
        }
    }

    public static event System.Action onCharBackpackEat;

    public void SysBackpackEat()
    {
        if (onCharBackpackEat != null)
        {
            onCharBackpackEat();
        }
    }

    public static event System.Action onCharBackpackFilters;

    public void SysBackpackFilters()
    {
        if (onCharBackpackFilters != null)
        {
            onCharBackpackFilters();
        }
    }

    /// <summary>
    /// Raised by SysWorkbench. The capital B appears only in the event name.
    /// </summary>
    public static event System.Action onSysWorkBench;

    public void SysWorkbench()
    {
        if (onSysWorkBench != null)
        {
            onSysWorkBench();
        }
    }

    /// <summary>
    /// The four workbench events carry no item or count, so handlers must read any amount from
    /// their own state.
    /// </summary>
    public static event System.Action onWorkbenchCreate;

    public void WorkbenchCreate()
    {
        if (onWorkbenchCreate != null)
        {
            onWorkbenchCreate();
        }
    }

    public static event System.Action onWorkbenchAdd;

    public void WorkbenchAdd()
    {
        if (onWorkbenchAdd != null)
        {
            onWorkbenchAdd();
        }
    }

    public static event System.Action onWorkbenchDecrease;

    public void WorkbenchDecrease()
    {
        if (onWorkbenchDecrease != null)
        {
            onWorkbenchDecrease();
        }
    }

    public static event System.Action onWorkbenchCreateFilters;

    public void WorkbenchCreateFilters()
    {
        if (onWorkbenchCreateFilters != null)
        {
            onWorkbenchCreateFilters();
        }
    }

    /// <summary>
    /// The shop events that follow are all parameterless and independent of one another.
    /// </summary>
    public static event System.Action onSysShop;

    public void SysShop()
    {
        if (onSysShop != null)
        {
            onSysShop();
        }
    }

    /// <summary>
    /// Raised by ShopBuy, not by Buy.
    /// </summary>
    public static event System.Action onShopBuy;

    public void ShopBuy()
    {
        if (onShopBuy != null)
        {
            onShopBuy();
        }
    }

    public static event System.Action onShopBuyLook;

    public void ShopBuyLook()
    {
        if (onShopBuyLook != null)
        {
            onShopBuyLook();
        }
    }

    public static event System.Action onShopBuyItems;

    public void ShopBuyItems()
    {
        if (onShopBuyItems != null)
        {
            onShopBuyItems();
        }
    }

    public static event System.Action onShopBuyResources;

    public void ShopBuyResources()
    {
        if (onShopBuyResources != null)
        {
            onShopBuyResources();
        }
    }

    public static event System.Action onShopBuyCoins;

    public void ShopBuyCoins()
    {
        if (onShopBuyCoins != null)
        {
            onShopBuyCoins();
        }
    }
 
    /// <summary>
    /// Passes the GameObject to handlers without touching it. Closing, hiding or destroying it is
    /// left to subscribers, and null is passed on as given.
    /// </summary>
    public static event System.Action<GameObject> onClose;

    /// <summary>
    /// Unlike most raisers here, this one takes an argument, so each handler can tell which object
    /// the call refers to.
    /// </summary>
    public void Close(GameObject go)
    {
        if (onClose != null)
        {
            onClose(go);
        }
    }
}
