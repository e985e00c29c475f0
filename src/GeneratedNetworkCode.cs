/*
 * Pairs each reader with a writer that must consume and produce the same fields in the same order,
 * so a change on one side has to be mirrored on the other. Every array goes through the two
 * generic helpers, ReadArray and WriteArray, and the per-type functions pass them element readers
 * or writers. Composite readers call the simpler ones for their fields. Signed values travel as
 * packed unsigned numbers through casts, which round-trip exactly but take more bytes for
 * negatives.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Unity
{
    // The reader/writer helpers UNet's weaver generates for the game's message types: the public fields
    // in declaration order (ints packed, floats raw, game objects as their netId), arrays as a ushort
    // count and their elements (a null array goes as an empty one).
    public static class GeneratedNetworkCode
    {
        /// <summary>
        /// The count is read first and the array allocated to that size, so a count of 0 yields an
        /// empty array and a null sent earlier cannot be told apart from an empty one.
        /// </summary>
        static T[] ReadArray<T>(NetworkReader reader, Func<NetworkReader, T> read)
        {
            T[] value = new T[reader.ReadUInt16()];
            for (int i = 0; i < value.Length; i++)
                value[i] = read(reader);
            return value;
        }

        static void WriteArray<T>(NetworkWriter writer, T[] value, Action<NetworkWriter, T> write)
        {
            // A null array is written as a zero count with no elements.
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            // The count goes out as a ushort before the elements, matching what ReadArray expects.
            writer.Write((ushort)value.Length);
            foreach (T item in value)
                write(writer, item);
        }

        /// <summary>
        /// Signed ints survive the cast: -1 is written as 4294967295 and cast back to -1 on
        /// reading.
        /// </summary>
        public static int[] _ReadArrayInt32_None(NetworkReader reader) => ReadArray(reader, r => (int)r.ReadPackedUInt32());
        public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value) => WriteArray(writer, value, (w, v) => w.WritePackedUInt32((uint)v));

        public static ushort[] _ReadArrayUInt16_None(NetworkReader reader) => ReadArray(reader, r => (ushort)r.ReadPackedUInt32());
        /// <summary>
        /// Each ushort widens to uint for the packed write, and the reader narrows it back.
        /// </summary>
        public static void _WriteArrayUInt16_None(NetworkWriter writer, ushort[] value) => WriteArray(writer, value, (w, v) => w.WritePackedUInt32(v));

        /// <summary>
        /// Two raw floats, turn and then tilt, eight bytes with no length prefix.
        /// </summary>
        public static Turnable.TurnablePosition _ReadTurnablePosition_Turnable(NetworkReader reader)
        {
            Turnable.TurnablePosition value = default;
            value.turn = reader.ReadSingle();
            value.tilt = reader.ReadSingle();
            return value;
        }

        public static void _WriteTurnablePosition_Turnable(NetworkWriter writer, Turnable.TurnablePosition value)
        {
            writer.Write(value.turn);
            writer.Write(value.tilt);
        }

        public static Turnable.TurnablePosition[] _ReadArrayTurnablePosition_None(NetworkReader reader) => ReadArray(reader, _ReadTurnablePosition_Turnable);
        public static void _WriteArrayTurnablePosition_None(NetworkWriter writer, Turnable.TurnablePosition[] value) => WriteArray(writer, value, _WriteTurnablePosition_Turnable);

        /// <summary>
        /// The ship is read first and the hash second, the same order the writer below uses.
        /// </summary>
        public static shipPart.DamageMessage _ReadDamageMessage_shipPart(NetworkReader reader)
        {
            shipPart.DamageMessage value = new shipPart.DamageMessage();
            value.ship = reader.ReadGameObject();
            value.damageHash = (int)reader.ReadPackedUInt32();
            return value;
        }

        public static void _WriteDamageMessage_shipPart(NetworkWriter writer, shipPart.DamageMessage value)
        {
            writer.Write(value.ship);
            writer.WritePackedUInt32((uint)value.damageHash);
        }

        /// <summary>
        /// Three arrays, each with its own count; the reader does not check that their lengths
        /// agree.
        /// </summary>
        public static shipPart.SyncMessage _ReadSyncMessage_shipPart(NetworkReader reader)
        {
            shipPart.SyncMessage value = new shipPart.SyncMessage();
            value.ship = reader.ReadGameObject();
            value.partNumbers = _ReadArrayUInt16_None(reader);
            value.operations = _ReadArrayUInt16_None(reader);
            // The values are unsigned, so no cast is needed.
            value.values = ReadArray(reader, r => r.ReadPackedUInt32());
            return value;
        }

        public static void _WriteSyncMessage_shipPart(NetworkWriter writer, shipPart.SyncMessage value)
        {
            writer.Write(value.ship);
            _WriteArrayUInt16_None(writer, value.partNumbers);
            _WriteArrayUInt16_None(writer, value.operations);
            WriteArray(writer, value.values, (w, v) => w.WritePackedUInt32(v));
        }

        /// <summary>
        /// The ship, then the part number packed, then three raw floats for the position.
        /// </summary>
        public static SubVehicle.SubVehiclePositionMessage _ReadSubVehiclePositionMessage_SubVehicle(NetworkReader reader)
        {
            SubVehicle.SubVehiclePositionMessage value = new SubVehicle.SubVehiclePositionMessage();
            value.ship = reader.ReadGameObject();
            value.partNum = (ushort)reader.ReadPackedUInt32();
            value.position = reader.ReadVector3();
            return value;
        }

        public static void _WriteSubVehiclePositionMessage_SubVehicle(NetworkWriter writer, SubVehicle.SubVehiclePositionMessage value)
        {
            writer.Write(value.ship);
            writer.WritePackedUInt32(value.partNum);
            writer.Write(value.position);
        }

        /// <summary>
        /// Four arrays in fixed order, each prefixed with its own count.
        /// </summary>
        public static SaveData3 _ReadSaveData3_None(NetworkReader reader)
        {
            SaveData3 value = new SaveData3();
            value.objID = _ReadArrayInt32_None(reader);
            value.position = ReadArray(reader, r => r.ReadVector3());
            value.rotation = ReadArray(reader, r => r.ReadQuaternion());
            value.groupNum = _ReadArrayInt32_None(reader);
            return value;
        }

        public static void _WriteSaveData3_None(NetworkWriter writer, SaveData3 value)
        {
            _WriteArrayInt32_None(writer, value.objID);
            WriteArray(writer, value.position, (w, v) => w.Write(v));
            WriteArray(writer, value.rotation, (w, v) => w.Write(v));
            _WriteArrayInt32_None(writer, value.groupNum);
        }

        /// <summary>
        /// Six packed ints in fixed order: seed, difficulty, contract type, giver x, giver y and
        /// provider index.
        /// </summary>
        public static Contracts.QuickContract _ReadQuickContract_Contracts(NetworkReader reader)
        {
            Contracts.QuickContract value = new Contracts.QuickContract();
            value.seed = (int)reader.ReadPackedUInt32();
            value.difficulty = (int)reader.ReadPackedUInt32();
            value.contractType = (int)reader.ReadPackedUInt32();
            value.givenByX = (int)reader.ReadPackedUInt32();
            value.givenByY = (int)reader.ReadPackedUInt32();
            value.providerIndex = (int)reader.ReadPackedUInt32();
            return value;
        }

        public static void _WriteQuickContract_Contracts(NetworkWriter writer, Contracts.QuickContract value)
        {
            writer.WritePackedUInt32((uint)value.seed);
            writer.WritePackedUInt32((uint)value.difficulty);
            writer.WritePackedUInt32((uint)value.contractType);
            writer.WritePackedUInt32((uint)value.givenByX);
            writer.WritePackedUInt32((uint)value.givenByY);
            writer.WritePackedUInt32((uint)value.providerIndex);
        }

        public static Contracts.QuickContract[] _ReadArrayQuickContract_None(NetworkReader reader) => ReadArray(reader, _ReadQuickContract_Contracts);
        public static void _WriteArrayQuickContract_None(NetworkWriter writer, Contracts.QuickContract[] value) => WriteArray(writer, value, _WriteQuickContract_Contracts);

        public static CargoDump.CargoGroup _ReadCargoGroup_CargoDump(NetworkReader reader)
        {
            CargoDump.CargoGroup value = new CargoDump.CargoGroup();
            value.id = (int)reader.ReadPackedUInt32();
            // Each stack is a cargo type followed by an amount, both packed.
            value.cargo = ReadArray(reader, r => new CargoDump.CargoGroup.CargoStack { cargo = (int)r.ReadPackedUInt32(), amount = (int)r.ReadPackedUInt32() });
            return value;
        }

        public static void _WriteCargoGroup_CargoDump(NetworkWriter writer, CargoDump.CargoGroup value)
        {
            writer.WritePackedUInt32((uint)value.id);
            WriteArray(writer, value.cargo, (w, s) => { w.WritePackedUInt32((uint)s.cargo); w.WritePackedUInt32((uint)s.amount); });
        }

        public static CargoDump.CargoGroup[] _ReadArrayCargoGroup_None(NetworkReader reader) => ReadArray(reader, _ReadCargoGroup_CargoDump);
        public static void _WriteArrayCargoGroup_None(NetworkWriter writer, CargoDump.CargoGroup[] value) => WriteArray(writer, value, _WriteCargoGroup_CargoDump);

        /// <summary>
        /// cargoTypes is a short: -2 is sign-extended to 4294967294 on writing and truncated back
        /// to -2 on reading; the position follows as raw floats, then the picked-up flag.
        /// </summary>
        public static commands.CargoSync[] _ReadArrayCargoSync_None(NetworkReader reader) => ReadArray(reader, r => new commands.CargoSync { ids = (int)r.ReadPackedUInt32(), cargoTypes = (short)r.ReadPackedUInt32(), p = r.ReadVector3(), pickedUp = r.ReadBoolean() });
        public static void _WriteArrayCargoSync_None(NetworkWriter writer, commands.CargoSync[] value) => WriteArray(writer, value, (w, c) => { w.WritePackedUInt32((uint)c.ids); w.WritePackedUInt32((uint)c.cargoTypes); w.Write(c.p); w.Write(c.pickedUp); });

        /// <summary>
        /// hp comes before id on the wire.
        /// </summary>
        public static commands.TreeSyncBatch[] _ReadArrayTreeSyncBatch_None(NetworkReader reader) => ReadArray(reader, r => new commands.TreeSyncBatch { hp = (ushort)r.ReadPackedUInt32(), id = (ushort)r.ReadPackedUInt32() });
        public static void _WriteArrayTreeSyncBatch_None(NetworkWriter writer, commands.TreeSyncBatch[] value) => WriteArray(writer, value, (w, t) => { w.WritePackedUInt32(t.hp); w.WritePackedUInt32(t.id); });

        /// <summary>
        /// Cell x, cell y, then owner, all packed.
        /// </summary>
        public static commands.IslandOwnerSync[] _ReadArrayIslandOwnerSync_None(NetworkReader reader) => ReadArray(reader, r => new commands.IslandOwnerSync { x = (int)r.ReadPackedUInt32(), y = (int)r.ReadPackedUInt32(), owner = (int)r.ReadPackedUInt32() });
        public static void _WriteArrayIslandOwnerSync_None(NetworkWriter writer, commands.IslandOwnerSync[] value) => WriteArray(writer, value, (w, o) => { w.WritePackedUInt32((uint)o.x); w.WritePackedUInt32((uint)o.y); w.WritePackedUInt32((uint)o.owner); });

        /// <summary>
        /// The 64-bit faction ID uses packed 64-bit encoding, followed by the influence as a packed
        /// 32-bit value.
        /// </summary>
        public static CellData.ClanInfluence[] _ReadArrayClanInfluence_None(NetworkReader reader) => ReadArray(reader, r => new CellData.ClanInfluence { factionID = r.ReadPackedUInt64(), influence = (int)r.ReadPackedUInt32() });
        public static void _WriteArrayClanInfluence_None(NetworkWriter writer, CellData.ClanInfluence[] value) => WriteArray(writer, value, (w, c) => { w.WritePackedUInt64(c.factionID); w.WritePackedUInt32((uint)c.influence); });

        /// <summary>
        /// Reads a packed 64-bit clan ID and then a packed int per element.
        /// </summary>
        public static CellData.InfluenceStack[] _ReadArrayInfluenceStack_None(NetworkReader reader) => ReadArray(reader, r => new CellData.InfluenceStack { clanID = r.ReadPackedUInt64(), inf = (int)r.ReadPackedUInt32() });
    }
}
