/*
 * Owns the player's tools and their combined output. CreateTool builds a hook, trap, net, vacuum,
 * amplifier or humidifier from the matching template in toolList, copies the template's shared
 * fields, applies saved data if given, and records the tool in playerTools. Each frame, Update
 * checks whether a second has passed and, if so, pays CombinedFPS, scaled by the idle and perk
 * multipliers, into GameManager. UpdateFishPerSecond adjusts that running total, and
 * UpdateContraptions asks tools of the given types to recompute their stats.
 */
using System.Collections.Generic;
using UnityEngine;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using ClickerFishing.Data;

namespace ClickerFishing
{
   public class ToolManager : MonoBehaviour
   {
      public ToolList toolList;
      public List<ToolBase> playerTools = new List<ToolBase>();
      public delegate void HookUpgraded();
      public event HookUpgraded HookUpgradedEvent;

      public decimal combinedFishPerSecond;

      public Inventory inventory;
      public Player player;

      private decimal _combinedFPS, _combinedFPT;

      private float _eventTime;

      public decimal CombinedFPS
      {
         get { return _combinedFPS; }
         set { _combinedFPS = value; }
      }
      public decimal CombinedFPT
      {
         get { return _combinedFPT; }
         set { _combinedFPT = value; }
      }

      void Start()
      {
         player = GetComponentInParent<Player>();
      }

      void Update()
      {
         GenerateFish();
      }

      void GenerateFish()
      {
         // _eventTime starts at 0, so the first payout comes once a second of game time has
         // passed. It is then reset to the paying frame's time, so each payout covers one second
         // however long the gap was.
         if (Time.time - _eventTime >= 1)
         {
            // The idle multiplier and three perk multipliers are added, not multiplied, and the
            // result is doubled with DoubleIncome. For example, 10 fish per second with idle 1 and
            // perks 0.5, 0 and 0 gives 10 × 1.5 = 15, or 30 when doubled.
            Globals.Instance.GameManager.AddFish(CombinedFPS * ((decimal)Globals.Instance.GameManager.CombinedIdleMultiplier + (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Completionist) + (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeMachine) + (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishGauntlet)) * (Globals.Instance.GameManager.DoubleIncome ? 2 : 1));
            _eventTime = Time.time;
         }
      }

      void RainEvent_EventUpdated(bool started)
      {
         // Recomputes net, trap and hook stats on each call, whether the rain started or stopped.
         UpdateContraptions(ToolBase.Tool.FishNet, ToolBase.Tool.FishTrap, ToolBase.Tool.FishHook);
      }

      public ToolBase CreateTool(ToolBase.Tool type, GridSlot slot, ToolData data = null)
      {
         ToolBase tool = null;
         ToolBase info = null;
         switch (type)
         {
            case ToolBase.Tool.FishHook:
               tool = new FishHook(GetTackleInfo(ToolBase.Tool.FishHook));
               info = GetTackleInfo(ToolBase.Tool.FishHook);
               break;
            case ToolBase.Tool.FishTrap:
               tool = new FishTrap(GetTackleInfo(ToolBase.Tool.FishTrap));
               info = GetTackleInfo(ToolBase.Tool.FishTrap);
               break;
            case ToolBase.Tool.FishNet:
               tool = new FishNet(GetTackleInfo(ToolBase.Tool.FishNet));
               info = GetTackleInfo(ToolBase.Tool.FishNet);
               break;
            case ToolBase.Tool.FishVacuum:
               tool = new FishVacuum(GetContraptionInfo(ToolBase.Tool.FishVacuum));
               info = GetContraptionInfo(ToolBase.Tool.FishVacuum);
               break;
            case ToolBase.Tool.Amplifier:
               tool = new Amplifier(GetContraptionInfo(ToolBase.Tool.Amplifier));
               info = GetContraptionInfo(ToolBase.Tool.Amplifier);
               break;
            case ToolBase.Tool.Humidifier:
               tool = new Humidifier(GetContraptionInfo(ToolBase.Tool.Humidifier));
               info = GetContraptionInfo(ToolBase.Tool.Humidifier);
               break;
         }
         tool.toolType = info.toolType;
         tool.toolName = info.toolName;
         tool.description = info.description;
         tool.toolNameKey = info.toolNameKey;
         tool.descriptionKey = info.descriptionKey;
         tool.icon = info.icon;
         tool.slotsAllowed = info.slotsAllowed;
         tool.baseCost = info.baseCost;
         tool.costMultiplier = info.costMultiplier;
         tool.lakeRequirement = info.lakeRequirement;
         // A new tool starts at level 1, with its last upgrade cost set to the template's base
         // cost. Saved data, when given, is applied after these defaults.
         tool.LastUpgradeCost = (decimal)tool.baseCost;
         tool.CurrentLevel = 1;
         tool.Slot = slot;

         if (data != null)
         {
            tool.Load(data);
         }

         // Each call adds a new entry, so two calls for the same slot put two tools in
         // playerTools.
         playerTools.Add(tool);
         
         return tool;
      }

      FishingTackleBase GetTackleInfo(ToolBase.Tool type)
      {
         // Returns the first template of the requested type. A type outside the hook, trap and net
         // group, or one missing from the list, logs a warning and returns null.
         if (type == ToolBase.Tool.FishHook || type == ToolBase.Tool.FishTrap || type == ToolBase.Tool.FishNet)
         {
            foreach (var item in toolList.fishingTackleList)
            {
               if (item.toolType == type)
               {
                  return item;
               }
            }
         }
         Debug.LogWarning("ToolManager: Tooltype " + type + " could not be found.");
         return null;
      }

      ContraptionBase GetContraptionInfo(ToolBase.Tool type)
      {
         if (type == ToolBase.Tool.FishVacuum || type == ToolBase.Tool.Amplifier || type == ToolBase.Tool.Humidifier)
         {
            foreach (var item in toolList.contraptionList)
            {
               if (item.toolType == type)
               {
                  return item;
               }
            }
         }
         Debug.LogWarning("ToolManager: Tooltype " + type + " could not be found.");
         return null;
      }
      public void UpgradeTool(ToolBase tool, int upgradeCount)
      {
         // Listeners hear about a hook upgrade before Upgrade runs, so they see the tool's state
         // from before the upgrade.
         if (HookUpgradedEvent != null && tool is FishHook)
         {
            HookUpgradedEvent();
         }

         tool.Upgrade(upgradeCount);
      }

      public void UpdateContraptions(params ToolBase.Tool[] args)
      {
         // A type repeated in args updates its matching tools once per repeat.
         for (int i = 0; i < args.Length; i++)
         {
            foreach (var tool in playerTools)
            {
               if (tool.toolType == args[i])
               {
                  tool.UpdateStats();
               }
            }
         }
      }
      public void UpdateFishPerSecond(decimal value)
      {
         // Adds the value to the running total; a negative value lowers it.
         _combinedFPS += value;
      }
   }
}
