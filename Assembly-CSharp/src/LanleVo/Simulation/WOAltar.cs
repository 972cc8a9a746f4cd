/*
 * Runs an altar that ants feed with goods. Dropoff takes a good from an adjacent ant into an empty
 * offering slot that wants it. Once every offering is filled, ProcessInputsFilled steps the altar
 * through a beat-driven state machine (Offering, Offered, Crafting, Crafted) until ClearAllGoods
 * returns it to AcceptingInput. Slot numbers are shared by all slot methods: 0 is the altar
 * itself, 1 to Inputs.Count are the input blocks, and the offerings follow. BeginCycle and
 * EndDayCycle processing wipe every good, and daily input and output counters decide when the
 * altar is depleted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanleVo.Simulation
{
	public class WOAltar : TerrainObject, GoodContainer, Carrier, GoodDropoff
	{
		/// <summary>
		/// Four fixed input blocks built by Init; a good placed here waits out BeatsForSlot beats
		/// before ProcessInput moves it to an offering.
		/// </summary>
		public readonly List<AltarBlock> Inputs = new List<AltarBlock>();
		/// <summary>
		/// One block per offering in AltarDesc, each expecting the good whose key is its GoodKey,
		/// or any crystal when GoodKey is "goodtype_crystal".
		/// </summary>
		public readonly List<AltarBlock> Offerings = new List<AltarBlock>();

		/// <summary>
		/// Set after a dropoff when offerings must be filled in order, and cleared at the start of
		/// each ProcessInput beat, so such altars take at most one good per beat.
		/// </summary>
		private bool _inputBlocked = false;
		/// <summary>
		/// Cycle increment at which crafting finished; ModifiersActive rejects earlier increments.
		/// </summary>
		private int _cycleIncrementCrafted = 0;
		/// <summary>
		/// Stays -1 until an ant delivers; PlayerIndex reports this instead of the owner.
		/// </summary>
		private int _activatingPlayerIndex;

		/// <summary>
		/// Lazily built set of builders of the offered goods; every method that changes goods sets
		/// it to null so IsContributing rebuilds it.
		/// </summary>
		private HashSet<int> _lastBuilders;
		
		public WOAltar() : base()
		{
			AltarState = AltarState.AcceptingInput;
		}

		/// <summary>
		/// Goods counted into the altar since the last ClearAllGoods; ProcessInput starts offering
		/// when it equals Offerings.Count.
		/// </summary>
		public int NumInputs { get; private set; }

		public int BeatCountdown { get; private set; }

		/// <summary>
		/// Incremented every beat, even when frozen, and reset at each cycle start; it gates the
		/// step from Offered to Crafting.
		/// </summary>
		public int BeatsSinceLastOutput { get; private set; }

		public bool CraftedThisCycle { get; private set; }
		public AltarState AltarState { get; private set; }
		public AltarDesc AltarDesc { get; private set; }

		public int NumOutputThisDay { get; private set; }

		public int NumInputThisDay { get; private set; }

		public override int PlayerIndex { get { return _activatingPlayerIndex; } }

		public bool IsContributing(int playerIndex)
		{
			// Only offerings are consulted, not input blocks, and null blocks or empty offerings
			// are skipped.
			if(_lastBuilders == null)
			{
				_lastBuilders = new HashSet<int>();
				foreach(AltarBlock block in Offerings)
				{
					if(block == null || block.Good == null)
					{
						continue;
					}
					block.Good.FillBuilders(_lastBuilders);
				}
			}

			return _lastBuilders.Contains(playerIndex);
		}

		public override WorldLoc GetSlotOffset(int slot)
		{
			// Slot 0 sits at the altar origin.
			if(slot == 0)
			{
				return new WorldLoc(0.0f, 0.0f);
			}

			slot--;
			if(slot < Inputs.Count)
			{
				return Inputs[slot].Offset;
			}

			slot -= Inputs.Count;
			Assert.Test(slot < Offerings.Count, "slot < Offerings.Count");
			WorldLoc ret = new WorldLoc();
			
			// Offering goods orbit their block on a circle of radius 0.25 with a two-second
			// wall-clock period, each shifted by 2π(Count−slot)/Count; e.g. 500 ms into an even
			// second with four offerings, slot 1 gets π/2 + 3π/2 = 2π, so it sits 0.25 above its
			// block.
			DateTime utc = DateTime.UtcNow;
			double time = 2.0*Math.PI * (utc.Millisecond + 1000 * (utc.Second % 2)) / 2000.0 + 2.0*Math.PI * (Offerings.Count - slot) / Offerings.Count;
			ret.X = (float)Math.Sin(time) / 4.0f + Offerings[slot].Offset.X;
			ret.Y = (float)Math.Cos(time) / 4.0f + Offerings[slot].Offset.Y;
			return ret;
		}
		
		public bool IsDepletedThisDay()
		{
			// A limit of zero or less means unlimited; e.g. OutputLimit 3 with three outputs today
			// makes the altar depleted.
			if(AltarDesc.OutputLimit > 0 && NumOutputThisDay >= AltarDesc.OutputLimit)
			{
				return true;
			}
			
			if(AltarDesc.InputLimit > 0 && NumInputThisDay >= AltarDesc.InputLimit)
			{
				return true;
			}
			
			return false;
		}

		public override bool IsFrozen()
		{
			return false;
		}

		#region GoodDropoff
		public int DropoffPriority { get { return 2; } }
		#endregion

		#region WorldObject
		public override void SetRotation(World world, int rotation)
		{
			base.SetRotation(world, rotation);
			// Rotation moves where the inputs sit, so all goods are dropped and the altar resets
			// to AcceptingInput.
			ClearAllGoods();
		}

		#endregion

		#region GoodContainer
		/// <summary>
		/// Counts the altar slot plus inputs only; GetGood and SetGood still accept the offering
		/// slots beyond this.
		/// </summary>
		public int NumGoodSlots { get { return 1+Inputs.Count; } }
		
		/// <summary>
		/// Unlike ClearAllGoods, this leaves NumInputs, BeatCountdown and AltarState untouched,
		/// which lets ProcessUncrafting keep the Depleted state it has just set.
		/// </summary>
		public void ClearGoods()
		{
			for(int i = 0; i < Inputs.Count; i++)
			{
				var block = Inputs[i];
				if(block.Good != null)
				{
					block.SetGood(null, this, i+1);
				}
			}

			for(int i = 0; i < Offerings.Count; i++)
			{
				var block = Offerings[i];
				if(block.Good != null)
				{
					block.SetGood(null, this, i+1+Inputs.Count);
				}
			}
			_lastBuilders = null;
		}

		public Good GetGood(int slot)
		{
			// Slot 0 and any out-of-range slot yield null.
			if(slot == 0)
			{
				return null;
			}

			if(slot > 0 && slot <= Inputs.Count)
			{
				return Inputs[slot-1].Good;
			}
			else if(slot > Inputs.Count && slot <= Inputs.Count+Offerings.Count)
			{
				return Offerings[slot-1-Inputs.Count].Good;
			}

			return null;
		}

		public void SetGood(Good good, int slot)
		{
			if(slot == 0)
			{
				return;
			}

			AltarBlock block;
			if(slot <= Inputs.Count)
			{
				Assert.Test(slot > 0 && slot <= Inputs.Count, "slot > 0 && slot <= Inputs.Count");
				block = Inputs[slot-1];
				// Resets the wait even when good is null; the wait matters only while a good
				// occupies the block.
				block.BeatsForSlot = AltarDesc.CraftingBeats;
			}
			else
			{
				Assert.Test(slot <= Inputs.Count+Offerings.Count, "slot <= Inputs.Count+Offerings.Count");
				// With the four inputs from Init, offering i is slot i+5.
				block = Offerings[slot-1-Inputs.Count];
			}

			block.SetGood(good, this, slot);
			_lastBuilders = null;
		}
		#endregion

		#region WorldObject
		public override void Init(World world, WODescPackage woDescPackage, WorldObjectMetadata metadata, int playerIndex, int objectID, bool isGhost, bool isTutorialObject)
		{
			// Fetched before base.Init using the given player index; every altar type must have an
			// AltarDesc.
			AltarDesc = woDescPackage.GetWODesc(playerIndex).AltarDesc;
			Assert.Test(AltarDesc != null, "AltarDesc != null");

			// Set Inputs
			base.Init(world, woDescPackage, metadata, playerIndex, objectID, isGhost, isTutorialObject);
			// Four input blocks at the diagonal half-tile corners, in slot order 1 to 4; Dropoff
			// rotates these offsets by the object's rotation.
			Inputs.Add(new AltarBlock {GoodKey = String.Empty, Offset = new WorldLoc(0.5f, 0.5f)});
			Inputs.Add(new AltarBlock{GoodKey = String.Empty, Offset = new WorldLoc(-0.5f, 0.5f)});
			Inputs.Add(new AltarBlock{GoodKey = String.Empty, Offset = new WorldLoc(0.5f, -0.5f)});
			Inputs.Add(new AltarBlock {GoodKey = String.Empty, Offset = new WorldLoc(-0.5f, -0.5f)});

			foreach(var slot in AltarDesc.Offerings)
			{
				var ab = new AltarBlock{GoodKey = slot.Good, Offset = new WorldLoc(slot.OffsetX, slot.OffsetY)};
				Offerings.Add(ab);
			}

			_activatingPlayerIndex = -1;
		}

		public override void BeginProcessing(Game game)
		{
			// Each ProcessInputsFilled call is one beat for BeatCountdown, BeatsForSlot and
			// BeatsSinceLastOutput.
			game.WorldObjectsMgr.AddToProcessingList(this, ProcessInputsFilled, ProcessingType.Craft, AltarDesc.TicksPerBeat);
			game.WorldObjectsMgr.AddToProcessingList(this, ProcessEndCycle, ProcessingType.EndDayCycle, 1);
			game.WorldObjectsMgr.AddToProcessingList(this, ProcessBeginCycle, ProcessingType.BeginCycle, 1);
		}

		public override bool ModifiersActive(int cycleIncrement)
		{
			if(!base.ModifiersActive(cycleIncrement))
			{
				return false;
			}

			// Modifiers apply only while Crafted, and not for increments before the one in which
			// crafting finished; e.g. crafted at 5 means increment 4 returns false.
			if(AltarState != AltarState.Crafted)
			{
				return false;
			}
			
			if(_cycleIncrementCrafted > cycleIncrement)
			{
				return false;
			}
			return true;
		}

		private void ProcessInput(Game game)
		{
			_inputBlocked = false;
			
			foreach(var block in Inputs)
			{
				if(block.Good == null)
				{
					continue;
				}

				// Each input waits CraftingBeats beats after being filled before it may move.
				if(block.BeatsForSlot > 0)
				{
					block.BeatsForSlot--;
					continue;
				}

				for(int i = 0; i < Offerings.Count; i++)
				{
					var offering = Offerings[i];
					if(offering.Good != null)
					{
						continue;
					}

					// Only an exact key match moves here, without the crystal wildcard, and the
					// first matching empty offering wins.
					if(offering.GoodKey == block.Good.GoodDesc.Key)
					{
						var good = block.Good;
						SetGood(null, good.Slot);
						SetGood(good, i+Inputs.Count+1);
						NumInputThisDay++;
						NumInputs++;
						break;
					}
				}
			}
			// Once every offering is counted the altar starts offering; with CraftingBeats 0
			// crafting is tried at once in this same beat.
			if(NumInputs == Offerings.Count)
			{
				BeatCountdown = AltarDesc.CraftingBeats;
				AltarState = AltarState.Offering;
				if(BeatCountdown == 0)
				{
					ProcessCrafting(game);
				}
			}
		}
		
		private void ProcessCrafting(Game game)
		{
			// Counts down one beat per call; only a call that finds zero finishes crafting.
			if(BeatCountdown > 0)
			{
				BeatCountdown--;
				return;
			}
			
			// ProcessInputsFilled ignores Crafted, so only ClearAllGoods, at rotation or cycle
			// boundaries, leaves it.
			AltarState = AltarState.Crafted;
			TickModifierState();
			_cycleIncrementCrafted = game.CurrCycleIncrement;
			OnActiveStateChanged(game.World);
		}
		
		private void ProcessUncrafting()
		{
			if(BeatCountdown > 0)
			{
				BeatCountdown--;
				return;
			}

			// Reaching a daily limit drops the goods but keeps the Depleted state, since
			// ClearGoods does not reset it.
			if(IsDepletedThisDay())
			{
				AltarState = AltarState.Depleted;
				TickModifierState();
				ClearGoods();
				return;
			}
			switch(AltarDesc.AltarBehavior)
			{
				case AltarBehavior.Unknown:
					// Unknown changes nothing, so the same check repeats every beat.
					break;
				case AltarBehavior.ConvertOnInput:
					// ClearAllGoods sets AcceptingInput; the next lines override that with
					// Unoffering and a fresh countdown, which ProcessOffering later turns back
					// into AcceptingInput.
					ClearAllGoods();
					BeatCountdown = AltarDesc.CraftingBeats;
					AltarState = AltarState.Unoffering;
					TickModifierState();
					break;
				case AltarBehavior.ActivateAndConvertOnTicks:
					// Moves straight to Offered with no wait, where ProcessOffering starts
					// crafting again once MinOutputBeats have passed.
					AltarState = AltarState.Offered;
					TickModifierState();
					BeatCountdown = 0;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		
		private void ProcessOffering()
		{
			if(BeatCountdown > 0)
			{
				BeatCountdown--;
				return;
			}

			if(AltarState == AltarState.Offered)
			{
				// Offered waits for BeatsSinceLastOutput to reach MinOutputBeats; e.g. with 10
				// required and 6 elapsed it returns for four more beats before Crafting starts.
				if(BeatsSinceLastOutput < AltarDesc.MinOutputBeats)
				{
					return;
				}
				BeatCountdown = AltarDesc.CraftingBeats;
				AltarState = AltarState.Crafting;
			}
			else if(AltarState == AltarState.Offering)
			{
				// Offering becomes Offered as soon as its countdown ends.
				BeatCountdown = 0;
				AltarState = AltarState.Offered;
			}
			else
			{
				// Any other state reaching here, i.e. Unoffering, returns to accepting input with
				// a CraftingBeats countdown.
				BeatCountdown = AltarDesc.CraftingBeats;
				AltarState = AltarState.AcceptingInput;
			}
		}

		public void ProcessInputsFilled(Game game)
		{
			// Counted before the frozen and state checks, so it advances every beat.
			BeatsSinceLastOutput++;
			if(IsFrozen())
			{
				return;
			}
			switch(AltarState)
			{
				// These states ignore beats entirely.
				case AltarState.None:
				case AltarState.Crafted:
				case AltarState.Depleted:
					return;
				
				case AltarState.AcceptingInput:
					ProcessInput(game);
					return;
				
				case AltarState.Crafting:
					ProcessCrafting(game);
					break;
				
				case AltarState.Uncrafting:
					ProcessUncrafting();
					break;
				
				case AltarState.Offering:
				case AltarState.Offered:
				case AltarState.Unoffering:
					ProcessOffering();
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		#endregion

		private bool AcceptsGood(Good good)
		{
			// The altar never takes a second crystal of the same key, whether the first sits in an
			// input or an offering.
			if(good.GoodDesc.GoodType == GoodType.Crystal)
			{
				foreach(var block in Offerings)
				{
					if(block.Good == null)
						continue;
					
					if(block.Good.GoodDesc.Key == good.GoodDesc.Key)
					{
						return false;
					}
				}
				foreach(var block in Inputs)
				{
					if(block.Good == null)
						continue;
					
					if(block.Good.GoodDesc.Key == good.GoodDesc.Key)
					{
						return false;
					}
				}
			}
			// Copy of Inputs from which each input good, once matched to an offering, is removed
			// so it cannot claim a second one.
			List<AltarBlock> currGoods = new List<AltarBlock>(Inputs);
			foreach(var offering in Offerings)
			{
				if(offering.Good != null)
				{
					continue;
				}

				// An empty offering that does not want this good ends the search for in-order
				// altars, while InputAnyOrder altars skip to the next.
				if(good.GoodDesc.Key != offering.GoodKey && !(offering.GoodKey == "goodtype_crystal" && good.GoodDesc.GoodType == GoodType.Crystal))
				{
					if(AltarDesc.InputAnyOrder)
					{
						continue;
					}

					return false;
				}

				// A wanted offering already claimed by a waiting input is passed over and the
				// first unclaimed one accepts; e.g. two empty crystal-wildcard offerings and one
				// other crystal waiting in an input: the first is claimed, the second accepts.
				bool found = false;
				foreach(var input in currGoods)
				{
					if(input.Good != null && (input.Good.GoodDesc.Key == offering.GoodKey || (input.Good.GoodDesc.GoodType == GoodType.Crystal && offering.GoodKey == "goodtype_crystal")))
					{
						found = true;
						currGoods.Remove(input);
						break;
					}
				}

				if(found)
				{
					continue;
				}
				return true;
			}
			// No unclaimed wanted offering remains.
			return false;
		}

		private int OfferSlotForGood(Good good)
		{
			// Uses the same match rule as AcceptsGood, so once AcceptsGood returns true an empty
			// matching offering exists and Dropoff does not get -1.
			for(int i = 0; i < Offerings.Count; i++)
			{
				if(Offerings[i].Good != null)
				{
					continue;
				}
				if(Offerings[i].GoodKey != good.GoodDesc.Key && !(Offerings[i].GoodKey == "goodtype_crystal" && good.GoodDesc.GoodType == GoodType.Crystal))
				{
					continue;
				}
				return i+1+Inputs.Count;
			}
			return -1;
		}
		
		#region GoodDropoff
		public DropoffResult Dropoff(Game game, WOAnt ant)
		{
			if(IsFrozen())
			{
				return DropoffResult.NoDropoff;
			}
			
			if(AltarState != AltarState.AcceptingInput)
			{
				return DropoffResult.NoDropoff;
			}
			
			// Blocked until the next beat after an in-order dropoff.
			if(_inputBlocked)
			{
				return DropoffResult.NoDropoff;
			}

			Assert.Test(ant.GetTopGood() != null, "ant.GetTopGood() != null");
			var good = ant.GetTopGood();
			if(!AcceptsGood(good))
			{
				return DropoffResult.NoDropoff;
			}

			int slotOffset = 1;
			// A free input block only decides whether the ant stands where it may deliver from;
			// the good itself goes into an offering slot.
			foreach(var input in Inputs)
			{
				if(input.Good != null)
				{
					slotOffset++;
					continue;
				}

				// The input location is the rotated offset from the altar, wrapped to the world
				// size, then compared with the ant's connector through the world's Diff.
				WorldLoc offset = RotateOffset(input.Offset);
				WorldLoc inputLoc = new WorldLoc(Loc.X+offset.X, Loc.Y+offset.Y);
				inputLoc.Normalize(game.World.XSize, game.World.YSize);
				var diff = inputLoc.Diff(ant.CurrConnector.Loc, game.World);
				diff.X = Math.Abs(diff.X);
				diff.Y = Math.Abs(diff.Y);
				// Accepts only a Manhattan distance that truncates to 1: e.g. a difference of
				// (1,0) passes, while (1,1) or (0,0) does not.
				if((int)(diff.X + diff.Y) != 1)
				{
					slotOffset++;
					continue;
				}
				
				ant.SetGood(null, 0);
				SetGood(good, OfferSlotForGood(good));
				NumInputs++;
				_inputBlocked = !AltarDesc.InputAnyOrder;
				// Set before the tracking event, so PlayerIndex, and with it the credited player,
				// is the delivering ant's.
				_activatingPlayerIndex = ant.PlayerIndex;
				if(good != null)
				{
					good.Deliver(game, ant, this);
				}
				PlaySound();
				var player = game.GetPlayerByIndex(PlayerIndex);
				if(player != null)
				{
					player.AddGoodTrackingEvent(GoodTrackingEvent.ToAltar, good.GoodDesc, ant, this, game.CyclesToCredit);
				}
				return DropoffResult.Success;					
			}

			return DropoffResult.NoDropoff;
		}
		#endregion

		/// <summary>
		/// Full reset used at rotation and cycle boundaries: besides dropping goods it zeroes
		/// NumInputs and BeatCountdown and returns to AcceptingInput.
		/// </summary>
		private void ClearAllGoods()
		{
			NumInputs = 0;
			for(int i = 0; i < Inputs.Count; i++)
			{
				var block = Inputs[i];
				if(block.Good != null)
				{
					block.SetGood(null, this, i+1);
				}
			}

			for(int i = 0; i < Offerings.Count; i++)
			{
				var block = Offerings[i];
				if(block.Good != null)
				{
					block.SetGood(null, this, i+1+Inputs.Count);
				}
			}
			_lastBuilders = null;
			BeatCountdown = 0;
			AltarState = AltarState.AcceptingInput;
			TickModifierState();
		}
		
		public void ProcessBeginCycle(Game game)
		{
			// Daily counters and the activating player reset at each cycle start.
			_activatingPlayerIndex = -1;
			NumInputThisDay = 0;
			NumOutputThisDay = 0;
			
			BeatCountdown = 0;
			BeatsSinceLastOutput = 0;
			CraftedThisCycle = false;
			
			ClearAllGoods();
			
			// ClearAllGoods has taken the altar out of Crafted, so objects with modifiers report
			// the change to the world.
			if(WODesc.Modifiers != null && WODesc.Modifiers.Count > 0)
			{
				OnActiveStateChanged(game.World);
			}
		}

		public void ProcessEndCycle(Game game)
		{
			ClearAllGoods();
		}

	}
}
