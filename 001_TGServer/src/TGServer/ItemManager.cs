/*
 * Keeps every pickup in a room in a fixed slot array and a spatial grid. It spawns random
 * experience pickups, death drops and five timed repair pickups, and it streams changes to
 * players. Spawns and collections are only queued. UpdateItem runs at most every 0.1 s: it spawns,
 * flushes the add and remove queues into the array and grid, then sends each player three things
 * before clearing the queues. These are a full snapshot of newly visible cells, a removal list for
 * cells left behind, and a delta of this tick's adds and removes in its 3x3 neighbourhood.
 * Collision and search calls share one reusable result buffer, which is cleared after each use.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using UnityEngine;
using TGDataCommon;
using Microsoft.Xna.Framework;
using TGServer.Library;
using TGServer.Library.Utils;
using TGServer.Server;

 namespace TGServer {

    /// <summary>
    /// A pickup. uid is also its index in itemArray, and willBeDestroy marks it as already queued
    /// for removal, so it cannot be collected twice before the next flush.
    /// </summary>
    public class Item {
        public uint uid;
        public ItemType itemType;
        public int value;
        public FVector2 position;
        public Unit unit;
        public double createTime;
        public bool willBeDestroy = false;
        public double destroyTime;
        public bool isAlive = false;
    }

    public class ItemManager {
        public GameRoom room;

        /// <summary>
        /// Slots below MaxItemCount hold ordinary pickups, and the MaxSpecialItemCount slots above
        /// it are set aside for special pickups placed by slot number. The array is sized from
        /// these in the constructor, so changing them afterwards does not change its length.
        /// </summary>
        public uint MaxItemCount = 2000;
        public uint MaxSpecialItemCount = 10;
        /// <summary>
        /// Target number of random EXP pickups; MakeRandomItem spawns fewer per tick as
        /// currentItemRandomCount nears it.
        /// </summary>
        public uint MaxItemRandomCount = 256;

        /// <summary>
        /// Live random EXP pickups. It goes up on spawn and goes down only when an EXP-type pickup
        /// is flushed out.
        /// </summary>
        public uint currentItemRandomCount = 0;
        private double lastUpdateTime = 0;
        public Item[] itemArray;
        /// <summary>
        /// Maps a special slot index to the NetTime at which its pickup was last removed, for the
        /// respawn cooldown.
        /// </summary>
        public Dictionary<uint, double> itemSpecialDict;
        public System.Random rand;

        /// <summary>
        /// Pickups queued since the last tick. ItemEventHandle reads both lists, and they are
        /// cleared only after it runs.
        /// </summary>
        List<Item> removeItems = new List<Item>();
        List<Item> addNewItems = new List<Item>();
        public Action<List<Item>> OnItemDropped;
        public Action<List<Item>> OnItemRemoved;
        public List<ItemEventData> itemEventData;

        /// <summary>
        /// Shared result buffer for grid queries. Every user clears it afterwards so stale entries
        /// do not show up in the next query.
        /// </summary>
        private Item[] foundBuffer = new Item[256];
        /// <summary>
        /// Placeholder stored in a slot between AddNewItem and AddItemFlush so FindEmptySlot treats
        /// the slot as taken; every reader skips it.
        /// </summary>
        private Item reservedItem = new Item();

        /// <summary>
        /// Reads ITEM_POSITION, ITEM_REPAIR and ITEM_CHANGE from the game settings. With the
        /// defaults the array gets 2000 + 10 = 2010 slots.
        /// </summary>
        public ItemManager(GameRoom _room, uint maxItemRandomCount = 256) {
            room = _room;
            MaxItemRandomCount = maxItemRandomCount;
            itemArray = new Item[MaxItemCount + MaxSpecialItemCount];
            itemSpecialDict = new Dictionary<uint, double>();
            rand = new System.Random();
            ITEM_POSITION = _room._server.GameDataContainer.gameSetting.GetData("ITEM_POSITION");
            ITEM_REPAIR = _room._server.GameDataContainer.gameSetting.GetData("ITEM_REPAIR");
            ITEM_CHANGE = _room._server.GameDataContainer.gameSetting.GetData("ITEM_CHANGE");

            itemEventData = new List<ItemEventData>();
        }


        /// <summary>
        /// Starts the player with lastGridID -1, so the next ItemEventHandle sends the full
        /// contents of its cell and neighbours.
        /// </summary>
        public void AddPlayer(Tank tank) {
            itemEventData.Add(new ItemManager.ItemEventData { player = tank, lastGridID = -1 });
        }
        public void RemovePlayer(Tank tank) {
            itemEventData.RemoveAll(p => p.player == tank);
        }
        /// <summary>
        /// Scatters pickups worth about value as EXP_TANK around a death point. Example with value
        /// 300 and level 5: exp = 100 and range = max(3, 1.25) + 1 = 4, giving one pickup of 100,
        /// five of 20, then 100 / 14 = 7 of 14, for 298 in all. With the defaults (10, 1), exp is
        /// 3, which gives one pickup of 3 and nothing else.
        /// </summary>
        public void ItemMakeOnDead(FVector2 deadPosition, int value = 10, int playerLevel = 1) {

            int exp = value / 3;
            float range = Math.Max(3f, playerLevel / 4f) + 1;

            DropExpDivideItem(deadPosition, exp, 1, range);
            DropExpDivideItem(deadPosition, exp, 5, range);

            int dropCount = exp / (10 + playerLevel - 1);

            for (int i = 0; i < dropCount; i++)
                DropItem(deadPosition, 10 + playerLevel - 1, ItemType.EXP_TANK, range);

        }

        /// <summary>
        /// Drops divide pickups of exp / divide each. Integer division drops the remainder, and
        /// nothing drops when the share is zero.
        /// </summary>
        private void DropExpDivideItem(FVector2 pos, int exp,int divide,float range) {
            int dividedExp = exp / divide;
            if (dividedExp > 0) {
                for (int i = 0; i < divide; i++)
                    DropItem(pos, dividedExp, ItemType.EXP_TANK, range);
            }
        }

        /// <summary>
        /// Creates a pickup in a free ordinary slot, or in customSlot when one is given. A range of
        /// zero or below keeps the exact position. When no slot is free, no pickup is created and
        /// nothing reports it.
        /// </summary>
        private void DropItem(FVector2 pos, int exp, ItemType itemType, float range, int customSlot = -1) {

            var newPos = pos;
            if (range > 0f) {
                // Offsets the point by the helper's random vector times a random factor times
                // range.
                newPos = pos + TGServer.Library.Utils.GeneralFunctions.GetRandomCircle() * TGServer.Library.Utils.GeneralFunctions.GetRandomFloat() * range;
            }


            int index = customSlot > -1 ? customSlot : FindEmptySlot();

            if (index > -1) {
                var item = new Item {
                    uid = (uint)index,
                    position = newPos,
                    itemType = itemType,
                    value = exp,
                    createTime = NetTime.Now
                };
                AddNewItem(item);
            }


        }


        /// <summary>
        /// The order of steps matters. New pickups enter the array and grid before snapshots are
        /// built, so snapshots already contain them, and ItemEventHandle must read the queues
        /// before they are cleared. Removals queued by collision checks between ticks are applied
        /// here.
        /// </summary>
        public void UpdateItem(GameRoom _room) {

            if (lastUpdateTime + 0.1f < NetTime.Now) {
                lastUpdateTime = NetTime.Now;

                MakeRandomItem(_room._server._mapRadius);
                MakeSpecialItem(_room._server);
                AddItemFlush();
                RemoveItemFlush();

                ItemEventHandle();
                removeItems.Clear();
                addNewItems.Clear();
            }
        }

        /// <summary>
        /// Grid cells form a 20 x 20 layout with id x + y * 20. A player whose cell falls outside
        /// that range gets nothing this tick.
        /// </summary>
        private void ItemEventHandle() {
            foreach (var player in itemEventData) {

                var curGridID = room.grid.GetGridID(player.player.tankbody.Position);
                var xID = room.grid.GetGridX(curGridID);
                var yID = room.grid.GetGridY(curGridID);

                if (xID < 0 || xID >= 20 || yID < 0 || yID >= 20) {
                    continue;
                }

                var lastXID = room.grid.GetGridX(player.lastGridID);
                var lastYID = room.grid.GetGridY(player.lastGridID);
                // Keeps the value from before this tick. A value of -1 here means the snapshot
                // just sent covers this tick, so the delta below is skipped.
                var lastGridID = player.lastGridID;

                // First visit: sends the full contents of the current cell and its neighbours,
                // clipped at the grid edges.
                if (player.lastGridID == -1) {


                    ItemGridAllNetWrite(xID, yID, player.player.peerConnection);


                    if (xID > 0 && yID > 0) {
                        ItemGridAllNetWrite(xID - 1, yID - 1, player.player.peerConnection);
                    }
                    if (xID > 0) {
                        ItemGridAllNetWrite(xID - 1, yID, player.player.peerConnection);
                    }
                    if (yID > 0) {
                        ItemGridAllNetWrite(xID, yID - 1, player.player.peerConnection);
                    }
                    if (xID > 0 && yID < 19) {
                        ItemGridAllNetWrite(xID - 1, yID + 1, player.player.peerConnection);
                    }
                    if (xID < 19 && yID < 19) {
                        ItemGridAllNetWrite(xID + 1, yID + 1, player.player.peerConnection);
                    }

                    if (xID < 19) {
                        ItemGridAllNetWrite(xID + 1, yID, player.player.peerConnection);
                    }
                    if (yID < 19) {
                        ItemGridAllNetWrite(xID, yID + 1, player.player.peerConnection);
                    }
                    if (xID < 19 && yID > 0) {
                        ItemGridAllNetWrite(xID + 1, yID - 1, player.player.peerConnection);
                    }

                    // Recording the cell here also makes the movement branch below skip this tick.
                    player.lastGridID = curGridID;
                }


                // removeIDList collects cells that left the 3x3 neighbourhood. removeExcludeIDList
                // collects cells just sent in full, so the delta does not repeat their new
                // pickups.
                List<int> removeIDList = new List<int>();
                List<int> removeExcludeIDList = new List<int>();


                // On a cell change, each axis the player moved along sends the newly entered row
                // or column and lists the opposite one for removal. Example, moving from x 5 to 6
                // at y 3: cells (7,2), (7,3) and (7,4) are sent, and grid id 4 + 3 * 20 = 64 is
                // listed. A diagonal move runs two branches. Entering an edge cell sends nothing
                // for the cells beyond the grid, but still lists the abandoned row or column.
                if (player.lastGridID != curGridID) {
                    var _curXID = xID;
                    var _curYID = yID;

                    if (lastXID < _curXID) {
                        ItemGridAllNetWrite(_curXID + 1, _curYID, player.player.peerConnection);
                        removeExcludeIDList.Add(_curXID + 1 + _curYID * 20);
                        removeIDList.Add(lastXID - 1 + lastYID * 20);

                        if (19 > _curYID) {
                            ItemGridAllNetWrite(_curXID + 1, _curYID + 1, player.player.peerConnection);
                            removeExcludeIDList.Add(_curXID + 1 + (_curYID + 1) * 20);
                            removeIDList.Add(lastXID - 1 + (lastYID + 1) * 20);
                        }
                        if (0 < _curYID) {
                            ItemGridAllNetWrite(_curXID + 1, _curYID - 1, player.player.peerConnection);
                            removeExcludeIDList.Add(_curXID + 1 + (_curYID - 1) * 20);
                            removeIDList.Add(lastXID - 1 + (lastYID - 1) * 20);
                        }
                    }
                    if (lastYID < _curYID) {
                        ItemGridAllNetWrite(_curXID, _curYID + 1, player.player.peerConnection);
                        removeExcludeIDList.Add(_curXID + (_curYID + 1) * 20);
                        removeIDList.Add(lastXID + (lastYID - 1) * 20);
                        if (19 > _curXID) {
                            ItemGridAllNetWrite(_curXID + 1, _curYID + 1, player.player.peerConnection);
                            removeExcludeIDList.Add(_curXID + 1 + (_curYID + 1) * 20);
                            removeIDList.Add(lastXID + 1 + (lastYID - 1) * 20);
                        }
                        if (0 < _curXID) {
                            ItemGridAllNetWrite(_curXID - 1, _curYID + 1, player.player.peerConnection);
                            removeExcludeIDList.Add(_curXID - 1 + (_curYID + 1) * 20);
                            removeIDList.Add(lastXID - 1 + (lastYID - 1) * 20);
                        }
                    }
                    if (lastXID > _curXID) {
                        ItemGridAllNetWrite(_curXID - 1, _curYID, player.player.peerConnection);
                        removeExcludeIDList.Add(_curXID - 1 + _curYID * 20);
                        removeIDList.Add(lastXID + 1 + lastYID * 20);
                        if (19 > _curYID) {
                            ItemGridAllNetWrite(_curXID - 1, _curYID + 1, player.player.peerConnection);
                            removeExcludeIDList.Add(_curXID - 1 + (_curYID + 1) * 20);
                            removeIDList.Add(lastXID + 1 + (lastYID + 1) * 20);
                        }
                        if (0 < _curYID) {
                            ItemGridAllNetWrite(_curXID - 1, _curYID - 1, player.player.peerConnection);
                            removeExcludeIDList.Add(_curXID - 1 + (_curYID - 1) * 20);
                            removeIDList.Add(lastXID + 1 + (lastYID - 1) * 20);
                        }
                    }
                    if (lastYID > _curYID) {
                        ItemGridAllNetWrite(_curXID, _curYID - 1, player.player.peerConnection);
                        removeExcludeIDList.Add(_curXID + (_curYID - 1) * 20);
                        removeIDList.Add(lastXID + (lastYID + 1) * 20);
                        if (19 > _curXID) {
                            ItemGridAllNetWrite(_curXID + 1, _curYID - 1, player.player.peerConnection);
                            removeExcludeIDList.Add(_curXID + 1 + (_curYID - 1) * 20);
                            removeIDList.Add(lastXID + 1 + (lastYID + 1) * 20);
                        }
                        if (0 < _curXID) {
                            ItemGridAllNetWrite(_curXID - 1, _curYID - 1, player.player.peerConnection);
                            removeExcludeIDList.Add(_curXID - 1 + (_curYID - 1) * 20);
                            removeIDList.Add(lastXID - 1 + (lastYID + 1) * 20);
                        }
                    }

                    // One D_ITEM_REMOVE_ALL message carries the count and then each grid id, so
                    // the client can drop everything in those cells.
                    var removeCount = removeIDList.Count;
                    if (removeCount > 0) {
                        var outmsg = room._server.NetServer.CreateMessage();
                        outmsg.Write((byte)PacketType.D_ITEM_REMOVE_ALL);
                        outmsg.Write(removeCount);
                        foreach (var removeID in removeIDList) {
                            outmsg.Write(removeID);
                        }

                        room._server.NetServer.SendMessage(outmsg, player.player.peerConnection, NetDeliveryMethod.ReliableOrdered, (int)PacketType.D_ITEM_REMOVE_ALL);
                    }


                    player.lastGridID = curGridID;
                }


                // Delta of this tick's adds and removes over the 3x3 neighbourhood clamped to
                // 0..19; at x 0, for example, only columns 0 and 1 are scanned.
                if (lastGridID != -1) {
                    int maxX = Math.Min(xID + 1, 19);
                    int minX = Math.Max(xID - 1, 0);
                    int maxY = Math.Min(yID + 1, 19);
                    int minY = Math.Max(yID - 1, 0);

                    NetBuffer outmsg_adds = new NetBuffer();
                    NetBuffer outmsg_removes = new NetBuffer();

                    int addItemCount = 0;
                    int removeItemCount = 0;
                    for (int _x = minX; _x < maxX + 1; _x++) {
                        for (int _y = minY; _y < maxY + 1; _y++) {

                            foreach (var item in addNewItems) {
                                var item_grid_id = room.grid.GetGridID(item.position);

                                // Skips pickups in cells whose full snapshot was just sent.
                                if (removeExcludeIDList.FindIndex(i => i == item_grid_id) > -1)
                                    continue;

                                if (item_grid_id == _x + _y * 20) {
                                    addItemCount++;
                                    outmsg_adds.Write(item.uid);
                                    outmsg_adds.Write(Convert.ToUInt32(item_grid_id));
                                    outmsg_adds.Write((byte)item.itemType);
                                    outmsg_adds.Write(item.position.X);
                                    outmsg_adds.Write(item.position.Y);
                                    // The value goes out in 11 bits, so it must fit in 0 to 2047.
                                    // The record layout is uid, grid id, type byte, X, Y, value,
                                    // the same as in ItemGridAllNetWrite.
                                    outmsg_adds.Write(Convert.ToUInt32(item.value), 11);
                                }
                            }

                            foreach (var item in removeItems) {
                                var item_grid_id = room.grid.GetGridID(item.position);
                                if (removeExcludeIDList.FindIndex(i => i == item_grid_id) > -1)
                                    continue;

                                if (item_grid_id == _x + _y * 20) {
                                    removeItemCount++;
                                    outmsg_removes.Write(item.uid);
                                }
                            }

                        }
                    }
                    // Sent only when something changed. Both counts are written even when zero, so
                    // the client can read both sections.
                    if (addItemCount > 0 || removeItemCount > 0) {
                        var outmsg = room._server.NetServer.CreateMessage();
                        outmsg.Write((byte)PacketType.D_ITEM_ADD_REMOVE);
                        outmsg.Write(addItemCount);
                        if (addItemCount > 0)
                            outmsg.Write(outmsg_adds);
                        outmsg.Write(removeItemCount);
                        if (removeItemCount > 0)
                            outmsg.Write(outmsg_removes);
                        room._server.NetServer.SendMessage(outmsg, player.player.peerConnection, NetDeliveryMethod.ReliableOrdered, (int)PacketType.D_ITEM_ADD_REMOVE);
                    }
                }

            }
        }
        /// <summary>
        /// Settings read in the constructor. ITEM_POSITION is a percentage of the map radius, and
        /// ITEM_REPAIR is the respawn wait in NetTime seconds.
        /// </summary>
        private int ITEM_POSITION;
        private int ITEM_REPAIR;
        private int ITEM_CHANGE;
        /// <summary>
        /// Keeps five repair pickups in slots MaxItemCount to MaxItemCount + 4. The last one sits
        /// at the map centre, and the others sit at 45, 135, 225 and 315 degrees on a circle of
        /// _radiusDraw. A slot is refilled only when empty and, if its pickup was taken before, at
        /// least ITEM_REPAIR seconds after that.
        /// </summary>
        private void MakeSpecialItem(GameServer server) {
            // Example: ITEM_POSITION 50 with map radius 200 gives 100, so the 45-degree pickup
            // sits near (70.7, 70.7).
            float _radiusDraw = ITEM_POSITION / 100f * server._mapRadius;
            double repairCool = ITEM_REPAIR;
            double changeCool = ITEM_CHANGE;
            for (uint i = 0; i < 5; i++) {
                uint index = MaxItemCount + i;
                if (itemArray[index] == null) {
                    // A slot never emptied before has no entry, so the wait is 0 and it spawns at
                    // once.
                    double repairCoolTime = 0;
                    if (itemSpecialDict.ContainsKey(index)) {
                        repairCoolTime = itemSpecialDict[index] + repairCool;
                    }
                    if (repairCoolTime <= NetTime.Now) {
                        if (i == 4) {
                            // Range -1 keeps the exact spot. AddNewItem fills the slot with the
                            // placeholder right away, so the next tick does not drop it again.
                            DropItem(FVector2.Zero, 100, ItemType.REPAIR, -1f, Convert.ToInt32(index));
                        }
                        else {
                            DropItem(RotateFVector2(FVector2.UnitX, MathHelper.ToRadians(45 + i * 90)) * _radiusDraw, 100, ItemType.REPAIR, -1f, Convert.ToInt32(index));
                        }
                    }
                }
            }
        }

        internal int EXP_RANDOM_MIN, EXP_RANDOM_MAX;
        /// <summary>
        /// Spawns (1 - current / max) * 50 EXP pickups this tick: 128 of 256 gives 25, 0 gives 50,
        /// and at or above max none.
        /// </summary>
        private void MakeRandomItem(float mapRadius) {
            int spawnCount = (int)((1f - (float)currentItemRandomCount / (float)MaxItemRandomCount) * 50);
            for (int i = 0; i < spawnCount; i++) {
                // Distance falls in (0, 0.9 R] and is uniform in distance rather than area, so
                // pickups are denser near the centre. The angle falls in [0, 2π).
                double dis = (1d - rand.NextDouble()) * mapRadius * 0.9f;
                double dir = rand.NextDouble() * (2f * (float)Math.PI);
                double _randomX = Math.Sin(dir) * dis;
                double _randomY = Math.Cos(dir) * dis;
                FVector2 _randomPos = new FVector2((float)_randomX, (float)_randomY);
                int emptySlot = FindEmptySlot();
                if (emptySlot > -1) {
                    currentItemRandomCount++;
                    // Random.Next excludes its upper bound, so values run from EXP_RANDOM_MIN to
                    // EXP_RANDOM_MAX - 1.
                    var item = new Item {
                        uid = (uint)emptySlot,
                        position = _randomPos,
                        itemType = ItemType.EXP,
                        value = rand.Next(EXP_RANDOM_MIN, EXP_RANDOM_MAX),
                        createTime = NetTime.Now
                    };
                    AddNewItem(item);
                }
            }
        }
        /// <summary>
        /// Only reserves the slot. The item becomes visible to collision and grid queries in
        /// AddItemFlush.
        /// </summary>
        public void AddNewItem(Item item) {
            itemArray[item.uid] = reservedItem;
            addNewItems.Add(item);
        }

        /// <summary>
        /// Marking willBeDestroy before the flush stops another player, or another check, from
        /// collecting the pickup again in the same tick.
        /// </summary>
        public void AddRemoveItem(Item item) {
            item.willBeDestroy = true;
            removeItems.Add(item);
        }

        /// <summary>
        /// Cells are 20 units wide starting from -mapRadius. With a radius of 200, an X of -190
        /// lands in column 0 and 199 in column 19. Pickups outside the 20 x 20 range are not put in
        /// the grid, and their slot is freed.
        /// </summary>
        public void AddItemFlush() {
            int addNewItemCount = addNewItems.Count;
            if (addNewItemCount > 0) {
                foreach (var item in addNewItems) {
                    int xID = (int)((item.position.X  + room.grid.mapRadius) / 20f);
                    int yID = (int)((item.position.Y + room.grid.mapRadius) / 20f);
                    if (xID < 0 || xID >= 20 || yID < 0 || yID >= 20) {
                        itemArray[item.uid] = null;
                        continue;
                    }

                    // The unit links the pickup into room.grid and is kept on the item so
                    // RemoveItemFlush can take it out.
                    item.unit = new Unit(room.grid, item.position.X, item.position.Y, room._server._mapRadius, item);
                    room.grid.Add(item.unit);
                    itemArray[item.uid] = item;
                }
            }


        }

        /// <summary>
        /// Only EXP pickups lower the random count, since only MakeRandomItem raises it. Repair and
        /// tank-change pickups stamp their slot's removal time for the MakeSpecialItem cooldown.
        /// The slot is freed last, so it can be reused from the next spawn on.
        /// </summary>
        public void RemoveItemFlush() {
            int removeItemCount = removeItems.Count;
            if (removeItemCount > 0) {
                foreach (var item in removeItems) {
                    var gridID = room.grid.GetGridID(item.position);
                    var xID = room.grid.GetGridX(gridID);
                    var yID = room.grid.GetGridY(gridID);
                    if (item.itemType == ItemType.EXP)
                        currentItemRandomCount--;
                    if (item.itemType == ItemType.REPAIR || item.itemType == ItemType.TANK_CHANGE)
                        itemSpecialDict[item.uid] = NetTime.Now;

                    item.unit.Remove();
                    itemArray[item.uid] = null;
                }
            }
        }

        /// <summary>
        /// Shared with OnFoundItem, which reads _pos and _radius from the last CheckItemCollision
        /// and adds to these totals.
        /// </summary>
        private int _totalExp, _totalHP;
        private bool _tankChanger;
        private float _radius;
        private FVector2 _pos;
        /// <summary>
        /// Collects every live pickup closer than radius + 0.5 to pos; radius 2, for example,
        /// reaches 2.5. EXP and EXP_TANK values add to totalExp, REPAIR values add to totalHP, and
        /// TANK_CHANGE sets tankChanger. Collected pickups are queued for removal and stay in the
        /// grid until the next UpdateItem.
        /// </summary>
        public void CheckItemCollision(ref FVector2 pos, float radius, out int totalExp, out int totalHP, out bool tankChanger) {
            _radius = radius;
            _pos = pos;
            _totalExp = 0;
            _totalHP = 0;
            _tankChanger = false;
            totalExp = 0;
            totalHP = 0;
            tankChanger = false;

            var size = room.grid.FastFindUnitByRect(ref pos, foundBuffer);


            for (int i = 0; i < size; i++) {
                if (foundBuffer[i] == null || foundBuffer[i] == reservedItem)
                    continue;


                float distance;
                FVector2.Distance(ref foundBuffer[i].position, ref _pos, out distance);

                if (distance < _radius + 0.5f) {
                    if (!foundBuffer[i].willBeDestroy) {
                        if (foundBuffer[i].itemType == ItemType.EXP || foundBuffer[i].itemType == ItemType.EXP_TANK)
                            _totalExp += foundBuffer[i].value;
                        else if (foundBuffer[i].itemType == ItemType.REPAIR)
                            _totalHP += foundBuffer[i].value;
                        else if (foundBuffer[i].itemType == ItemType.TANK_CHANGE)
                            _tankChanger = true;

                        AddRemoveItem(foundBuffer[i]);
                    }

                }
            }

            ResetFoundBuffer();

            totalExp = _totalExp;
            totalHP = _totalHP;
            tankChanger = _tankChanger;
        }

        public void ResetFoundBuffer() {
            for (int i = 0; i < 256; i++) {
                foundBuffer[i] = null;
            }
        }

        /// <summary>
        /// Runs the same test and tally as CheckItemCollision for a single item. It relies on _pos
        /// and _radius set there and always returns true.
        /// </summary>
        public bool OnFoundItem(Item item) {
            if (item == null || item == reservedItem)
                return true;

            float distance;
            FVector2.Distance(ref item.position, ref _pos, out distance);

            if (distance < _radius + 0.5f) {
                if (!item.willBeDestroy) {
                    if (item.itemType == ItemType.EXP || item.itemType == ItemType.EXP_TANK)
                        _totalExp += item.value;
                    else if (item.itemType == ItemType.REPAIR)
                        _totalHP += item.value;
                    else if (item.itemType == ItemType.TANK_CHANGE)
                        _tankChanger = true;

                    AddRemoveItem(item);
                }

            }

            return true;
        }

        /// <summary>
        /// Returns a live pickup whose distance from center lies between minDistance and
        /// maxDistance inclusive, or null. The loop stops at the first match, so the result is the
        /// first qualifying pickup in query order.
        /// </summary>
        public Item FindNearItem(FVector2 center, float maxDistance, float minDistance) {
            var min = float.MaxValue;
            Item nearItem = null;

            var size = room.grid.FastFindUnitByRect(ref center, foundBuffer);

            for (int i = 0; i < size; i++) {
                if (foundBuffer[i] == null || foundBuffer[i] == reservedItem)
                    continue;



                var distance = FVector2.Distance(foundBuffer[i].position, center);

                if (distance <= maxDistance && distance >= minDistance && distance < min) {
                    if (!foundBuffer[i].willBeDestroy) {
                        nearItem = foundBuffer[i];
                        min = distance;
                        break;
                    }
                }
            }

            ResetFoundBuffer();

            return nearItem;
        }

        /// <summary>
        /// Sends one D_ITEM_INFO message with every pickup in cell (x, y), each tagged with grid id
        /// x + y * 20. Nothing is sent when the query finds no units, and a count of zero goes out
        /// when only placeholders were found.
        /// </summary>
        public void ItemGridAllNetWrite(int x, int y, NetConnection peer) {

            int resultSize = room.grid.FastFindUnitByRect(x, y, foundBuffer);
            if (resultSize <= 0)
                return;
            int itemCount = 0;
            NetBuffer nbuffer = new NetBuffer();

            for (int j = 0; j < resultSize; j++) {
                if (foundBuffer[j] == null || foundBuffer[j] == reservedItem)
                    continue;

                itemCount++;
                nbuffer.Write(foundBuffer[j].uid);
                nbuffer.Write(Convert.ToUInt32(x + y * 20));
                nbuffer.Write((byte)foundBuffer[j].itemType);
                nbuffer.Write(foundBuffer[j].position.X);
                nbuffer.Write(foundBuffer[j].position.Y);
                nbuffer.Write(Convert.ToUInt32(foundBuffer[j].value), 11);
            }

            ResetFoundBuffer();

            var outmsg = room._server.NetServer.CreateMessage();
            outmsg.Write((byte)PacketType.D_ITEM_INFO);
            outmsg.Write(itemCount);
            outmsg.Write(nbuffer);
            room._server.NetServer.SendMessage(outmsg, peer, NetDeliveryMethod.ReliableOrdered, (int)PacketType.D_ITEM_INFO);
        }

        /// <summary>
        /// Searches only the ordinary slot range and returns -1 when all are taken. A slot holds
        /// null only while free.
        /// </summary>
        private int FindEmptySlot() {
            for (int i = 0; i < MaxItemCount; i++) {

                if (itemArray[i] == null)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Rotates counter-clockwise about the origin; UnitX turned by 90 degrees gives (0, 1).
        /// </summary>
        public static FVector2 RotateFVector2(FVector2 point, float radians) {
            var cos = (float)Math.Cos(radians);
            var sin = (float)Math.Sin(radians);
            return new FVector2(point.X * cos - point.Y * sin,
                                point.X * sin + point.Y * cos);
        }

        /// <summary>
        /// Per-player streaming state; lastGridID -1 means no snapshot has been sent yet.
        /// </summary>
        public class ItemEventData {
            public Tank player;
            public int lastGridID;
        }
    }


}
