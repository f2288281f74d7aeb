/*
 * Maps nine Data types to and from the protobuf wire format as a protobuf-net TypeModel.
 * GetKeyImpl gives a type's key, which is its index in knownTypes. Serialize and Deserialize
 * switch on that key to reach a per-type static Write or Read overload. Root is at the top of the
 * graph: its Write and Read call those of GameData, Package, Character, CharacterItem and
 * DailyPack. Package calls Level and Collection, and DailyPack calls Level. Write emits fields in
 * ascending number and leaves out nulls, zeros and false. Read accepts fields in any order and
 * skips unknown ones.
 */
using System;
using ProtoBuf;
using ProtoBuf.Meta;

using Data;

/// <summary>
/// The class has no instance fields. All work happens in static helpers chosen by the key that
/// GetKeyImpl derives from knownTypes.
/// </summary>
public sealed class DataBuilder: TypeModel {
    
    /// <summary>
    /// Array.IndexOf returns -1 for a type not listed. Example: typeof(Data.Level) sits at position
    /// 5 and yields key 5, which Serialize and Deserialize route to the Level overloads.
    /// </summary>
    protected override int GetKeyImpl(Type type) {
        return System.Array.IndexOf(knownTypes, type);
    }
    
    /// <summary>
    /// The order here is the contract: position i is the key that case i handles in both Serialize
    /// and Deserialize. Inserting, removing or reordering an entry must be mirrored in both
    /// switches, or a value would be cast to the wrong type.
    /// </summary>
    static readonly Type[] knownTypes = new Type[] {
                    typeof(Data.Character),
        typeof(Data.CharacterItem),
        typeof(Data.Collection),
        typeof(Data.DailyPack),
        typeof(Data.GameData),
        typeof(Data.Level),
        typeof(Data.Package),
        typeof(Data.Root),
        typeof(Data.Setting),
    };
    /// <summary>
    /// Character carries only its key, written as length-delimited text under field 99. A null key
    /// produces an empty nested message. The header for field 99 with wire type 2 is (99 &lt;&lt;
    /// 3) | 2 = 794, which takes two varint bytes.
    /// </summary>
    static void Write(Data.Character obj, ProtoWriter writer) {
        // The type must match exactly. An instance of a class derived from Character is rejected
        // rather than written with only the base fields; every Write overload starts with the same
        // check.
        if(obj.GetType() != typeof(Data.Character)) TypeModel.ThrowUnexpectedSubtype(typeof(Data.Character), obj.GetType());
            if(obj.key != null) {
            ProtoWriter.WriteFieldHeader(99, WireType.String, writer);
            ProtoWriter.WriteString(obj.key, writer);
        }

    }
    /// <summary>
    /// Reads headers until ReadFieldHeader returns 0, which marks the end of the enclosing sub-item
    /// or stream. obj is created on the first field seen and registered with NoteObject. If the
    /// caller passes an existing instance, the fields are merged into it instead. The other Read
    /// overloads share this pattern.
    /// </summary>
    static Data.Character Read(Data.Character obj, ProtoReader reader) {
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0) switch(fieldNumber) {
            case 99:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Character(), reader);
                        {
            var tmp = reader.ReadString();
            // A null from ReadString keeps the previous key rather than clearing it.
            if(tmp != null) obj.key = tmp;
        } break;
            // Unknown field numbers are skipped, so a message with extra fields still loads. The
            // instance is created here too, so that even a message made only of unknown fields
            // yields an object.
            default:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Character(), reader);
                reader.SkipField();
                break;
        }
        // An empty message never enters the loop. This line ensures a non-null instance is still
        // returned, so callers never get null from any Read overload.
        if(obj == null) ProtoReader.NoteObject(obj = new Data.Character(), reader);

        return obj;
    }
    /// <summary>
    /// Fields 1 to 6 go out in order: key and name as length-delimited strings, the four ints as
    /// varints. An int equal to 0 is left out, so a category of 0 and a missing category look the
    /// same on the wire.
    /// </summary>
    static void Write(Data.CharacterItem obj, ProtoWriter writer) {
        if(obj.GetType() != typeof(Data.CharacterItem)) TypeModel.ThrowUnexpectedSubtype(typeof(Data.CharacterItem), obj.GetType());
            if(obj.key != null) {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(obj.key, writer);
        }
        if(obj.name != null) {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString(obj.name, writer);
        }
        if(obj.category != default(int)) {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteInt32(obj.category, writer);
        }
        if(obj.number != default(int)) {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
            ProtoWriter.WriteInt32(obj.number, writer);
        }
        if(obj.price != default(int)) {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
            ProtoWriter.WriteInt32(obj.price, writer);
        }
        if(obj.type != default(int)) {
            ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
            ProtoWriter.WriteInt32(obj.type, writer);
        }

    }
    /// <summary>
    /// Each scalar case overwrites one member. If a field number appears twice in the stream, the
    /// last value read wins. Fields that are absent keep whatever obj already held.
    /// </summary>
    static Data.CharacterItem Read(Data.CharacterItem obj, ProtoReader reader) {
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0) switch(fieldNumber) {
            case 1:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.CharacterItem(), reader);
                        {
            var tmp = reader.ReadString();
            if(tmp != null) obj.key = tmp;
        } break;
            case 2:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.CharacterItem(), reader);
                        {
            var tmp = reader.ReadString();
            if(tmp != null) obj.name = tmp;
        } break;
            case 3:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.CharacterItem(), reader);
                obj.category = reader.ReadInt32();
                break;
            case 4:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.CharacterItem(), reader);
                obj.number = reader.ReadInt32();
                break;
            case 5:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.CharacterItem(), reader);
                obj.price = reader.ReadInt32();
                break;
            case 6:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.CharacterItem(), reader);
                obj.type = reader.ReadInt32();
                break;
            default:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.CharacterItem(), reader);
                reader.SkipField();
                break;
        }
        if(obj == null) ProtoReader.NoteObject(obj = new Data.CharacterItem(), reader);

        return obj;
    }
    /// <summary>
    /// Each int goes out as its own field-1 varint, not packed. Example: {5, 7} becomes header
    /// 0x08, 5, header 0x08, 7. A null or empty array writes nothing for field 1, and the key
    /// follows under field 99.
    /// </summary>
    static void Write(Data.Collection obj, ProtoWriter writer) {
        if(obj.GetType() != typeof(Data.Collection)) TypeModel.ThrowUnexpectedSubtype(typeof(Data.Collection), obj.GetType());
            if(obj.collection != null) {
            foreach(var item in obj.collection) {
                ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
                ProtoWriter.WriteInt32(item, writer);
            }
        }
        if(obj.key != null) {
            ProtoWriter.WriteFieldHeader(99, WireType.String, writer);
            ProtoWriter.WriteString(obj.key, writer);
        }

    }
    /// <summary>
    /// Field 1 may arrive packed or as single elements; both forms add to the same array. Field 99
    /// sets the key.
    /// </summary>
    static Data.Collection Read(Data.Collection obj, ProtoReader reader) {
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0) switch(fieldNumber) {
            case 1:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Collection(), reader);
                // The current array is copied into the list first, so values read now are appended
                // after those already present. This lets field-1 runs that another field splits
                // apart build up one array: each run re-enters this case and extends the array the
                // previous run stored.
                var __collectionTmp = obj.collection;
        System.Collections.Generic.List<int> __collection_tmp_list0 = null;
        {
            __collection_tmp_list0 = new System.Collections.Generic.List<int>();
            if(__collectionTmp != null) {
                foreach(var item in __collectionTmp) __collection_tmp_list0.Add(item);
            }
            // Wire type String on an int field marks the packed form: all varints inside one
            // length prefix. HasSubValue reports false once that prefix is used up, and EndSubItem
            // then restores the outer reader position.
            if(reader.WireType == WireType.String) { // packed array
                SubItemToken length = ProtoReader.StartSubItem(reader);
                while(ProtoReader.HasSubValue(WireType.Variant, reader)) __collection_tmp_list0.Add(reader.ReadInt32());
                ProtoReader.EndSubItem(length, reader);
            } else { // single elements
                // In the unpacked form the first header has already been consumed, so the do-while
                // reads one value before testing. TryReadFieldHeader then consumes further headers
                // only while they carry the same field number, and leaves any other header for the
                // outer loop.
                int __field = reader.FieldNumber;
                do {
                    __collection_tmp_list0.Add(reader.ReadInt32());
                } while(reader.TryReadFieldHeader(__field));
            }
            __collectionTmp = __collection_tmp_list0.ToArray();
        }
            // At this point __collectionTmp always holds the array just built by ToArray, so
            // obj.collection is replaced with a new array containing the old values plus the new
            // ones.
            if(__collectionTmp != null) obj.collection = __collectionTmp;
        break;
            case 99:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Collection(), reader);
                        {
            var tmp = reader.ReadString();
            if(tmp != null) obj.key = tmp;
        } break;
            default:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Collection(), reader);
                reader.SkipField();
                break;
        }
        if(obj == null) ProtoReader.NoteObject(obj = new Data.Collection(), reader);

        return obj;
    }
    /// <summary>
    /// Fields 1 to 3 hold scalar and array data, and each Level goes out as a nested message under
    /// field 20. Null entries in rewardTypes and levels are skipped. When any are null, reading
    /// back yields a shorter array than the one written. rewardAmounts has ints only, so every
    /// element is written.
    /// </summary>
    static void Write(Data.DailyPack obj, ProtoWriter writer) {
        if(obj.GetType() != typeof(Data.DailyPack)) TypeModel.ThrowUnexpectedSubtype(typeof(Data.DailyPack), obj.GetType());
            if(obj.key != null) {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(obj.key, writer);
        }
        if(obj.rewardTypes != null) {
            foreach(var item in obj.rewardTypes) {
        if(item != null) {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString(item, writer);
        }
}
        }
        if(obj.rewardAmounts != null) {
            foreach(var item in obj.rewardAmounts) {
                ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
                ProtoWriter.WriteInt32(item, writer);
            }
        }
        if(obj.levels != null) {
            foreach(var subItem in obj.levels) {
        if(subItem != null) {
            // Field 20 uses wire type String because each Level is length-delimited. StartSubItem
            // and EndSubItem bracket the nested Write, so the length prefix covers exactly the
            // Level's bytes.
            ProtoWriter.WriteFieldHeader(20, WireType.String, writer);
                SubItemToken token = ProtoWriter.StartSubItem(subItem, writer);
                // Overload resolution on the static type of subItem picks the Level Write.
                Write(subItem, writer);
                ProtoWriter.EndSubItem(token, writer);
        }
}
        }

    }
    /// <summary>
    /// Scalar key, string array rewardTypes, int array rewardAmounts and nested levels. Each array
    /// case appends to what obj already holds.
    /// </summary>
    static Data.DailyPack Read(Data.DailyPack obj, ProtoReader reader) {
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0) switch(fieldNumber) {
            case 1:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.DailyPack(), reader);
                        {
            var tmp = reader.ReadString();
            if(tmp != null) obj.key = tmp;
        } break;
            case 2:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.DailyPack(), reader);
                var __rewardTypesTmp = obj.rewardTypes;
        System.Collections.Generic.List<string> __rewardTypes_tmp_list1 = null;
        {
            // Strings have no packed form. The value belonging to the header already consumed is
            // read first, before the list is built.
            var __rewardTypes_tmp_string = reader.ReadString();
            __rewardTypes_tmp_list1 = new System.Collections.Generic.List<string>();
             // Existing entries go first, then the value just read, then further same-numbered
             // values, so stream order is kept after the old contents.
             if(__rewardTypesTmp != null) foreach(var item in __rewardTypesTmp) __rewardTypes_tmp_list1.Add(item);  __rewardTypes_tmp_list1.Add(__rewardTypes_tmp_string);
            int __field = reader.FieldNumber;
            // A while loop rather than a do-while is used here, because the first string was
            // already read above.
            while(reader.TryReadFieldHeader(__field)) {
                __rewardTypes_tmp_list1.Add(reader.ReadString());
            }
            __rewardTypesTmp = __rewardTypes_tmp_list1.ToArray();
        }
            if(__rewardTypesTmp != null) obj.rewardTypes = __rewardTypesTmp;
        break;
            case 3:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.DailyPack(), reader);
                var __rewardAmountsTmp = obj.rewardAmounts;
        System.Collections.Generic.List<int> __rewardAmounts_tmp_list2 = null;
        {
            __rewardAmounts_tmp_list2 = new System.Collections.Generic.List<int>();
            if(__rewardAmountsTmp != null) {
                foreach(var item in __rewardAmountsTmp) __rewardAmounts_tmp_list2.Add(item);
            }
            // Same packed-or-single handling as Collection field 1, appending after any existing
            // rewardAmounts.
            if(reader.WireType == WireType.String) { // packed array
                SubItemToken length = ProtoReader.StartSubItem(reader);
                while(ProtoReader.HasSubValue(WireType.Variant, reader)) __rewardAmounts_tmp_list2.Add(reader.ReadInt32());
                ProtoReader.EndSubItem(length, reader);
            } else { // single elements
                int __field = reader.FieldNumber;
                do {
                    __rewardAmounts_tmp_list2.Add(reader.ReadInt32());
                } while(reader.TryReadFieldHeader(__field));
            }
            __rewardAmountsTmp = __rewardAmounts_tmp_list2.ToArray();
        }
            if(__rewardAmountsTmp != null) obj.rewardAmounts = __rewardAmountsTmp;
        break;
            case 20:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.DailyPack(), reader);
                var __levelsTmp = obj.levels;
        System.Collections.Generic.List<Data.Level> __levels_tmp_list3 = null;
        {
            __levels_tmp_list3 = new System.Collections.Generic.List<Data.Level>();
            if(__levelsTmp != null) {
                foreach(var item in __levelsTmp) __levels_tmp_list3.Add(item);
            }
            // Every element is read into a new Level, since null is passed to Read, whereas Root's
            // gameData merges into its existing instance. Each element gets its own sub-item
            // bracket, so its Read stops at that element's length prefix.
            int __field = reader.FieldNumber;
            do {
                // construct; populate; add
                SubItemToken length = ProtoReader.StartSubItem(reader);
                var newItem = Read((Data.Level)null, reader);
                ProtoReader.EndSubItem(length, reader);
                __levels_tmp_list3.Add(newItem);
            } while(reader.TryReadFieldHeader(__field));
            __levelsTmp = __levels_tmp_list3.ToArray();
        }
            if(__levelsTmp != null) obj.levels = __levelsTmp;
        break;
            default:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.DailyPack(), reader);
                reader.SkipField();
                break;
        }
        if(obj == null) ProtoReader.NoteObject(obj = new Data.DailyPack(), reader);

        return obj;
    }
    /// <summary>
    /// GameData carries only its key, under field 99, the same layout as Character.
    /// </summary>
    static void Write(Data.GameData obj, ProtoWriter writer) {
        if(obj.GetType() != typeof(Data.GameData)) TypeModel.ThrowUnexpectedSubtype(typeof(Data.GameData), obj.GetType());
            if(obj.key != null) {
            ProtoWriter.WriteFieldHeader(99, WireType.String, writer);
            ProtoWriter.WriteString(obj.key, writer);
        }

    }
    /// <summary>
    /// Only field 99 is known. Everything else is skipped, and a new instance is still produced for
    /// an empty message.
    /// </summary>
    static Data.GameData Read(Data.GameData obj, ProtoReader reader) {
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0) switch(fieldNumber) {
            case 99:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.GameData(), reader);
                        {
            var tmp = reader.ReadString();
            if(tmp != null) obj.key = tmp;
        } break;
            default:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.GameData(), reader);
                reader.SkipField();
                break;
        }
        if(obj == null) ProtoReader.NoteObject(obj = new Data.GameData(), reader);

        return obj;
    }
    /// <summary>
    /// index and time are skipped when 0, so a level with index 0 has no field 1 on the wire. The
    /// array fields 3 to 7 are written unpacked, one header per element. Field 7 holds booleans
    /// written as varints, and field 22 holds strings.
    /// </summary>
    static void Write(Data.Level obj, ProtoWriter writer) {
        if(obj.GetType() != typeof(Data.Level)) TypeModel.ThrowUnexpectedSubtype(typeof(Data.Level), obj.GetType());
            if(obj.index != default(int)) {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(obj.index, writer);
        }
        if(obj.time != default(int)) {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(obj.time, writer);
        }
        if(obj.missionTypes != null) {
            foreach(var item in obj.missionTypes) {
                ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
                ProtoWriter.WriteInt32(item, writer);
            }
        }
        if(obj.missionAmounts != null) {
            foreach(var item in obj.missionAmounts) {
                ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
                ProtoWriter.WriteInt32(item, writer);
            }
        }
        if(obj.starScores != null) {
            foreach(var item in obj.starScores) {
                ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
                ProtoWriter.WriteInt32(item, writer);
            }
        }
        if(obj.tileSet != null) {
            foreach(var item in obj.tileSet) {
                ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
                ProtoWriter.WriteInt32(item, writer);
            }
        }
        if(obj.spTileSet != null) {
            foreach(var item in obj.spTileSet) {
                ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
                // Each bool takes its own header plus one varint byte, 1 for true and 0 for false.
                ProtoWriter.WriteBoolean(item, writer);
            }
        }
        if(obj.tiles != null) {
            foreach(var item in obj.tiles) {
        // Null tile strings are dropped, so tiles comes back shorter when any entry was null.
        if(item != null) {
            ProtoWriter.WriteFieldHeader(22, WireType.String, writer);
            ProtoWriter.WriteString(item, writer);
        }
}
        }
        // The key is written last under field 99, but Read does not depend on that order.
        if(obj.key != null) {
            ProtoWriter.WriteFieldHeader(99, WireType.String, writer);
            ProtoWriter.WriteString(obj.key, writer);
        }

    }
    /// <summary>
    /// Fields may arrive in any order. The array fields 3 to 7 accept packed or single runs and
    /// append to whatever the instance already holds, while index, time and key are overwritten.
    /// </summary>
    static Data.Level Read(Data.Level obj, ProtoReader reader) {
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0) switch(fieldNumber) {
            case 1:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Level(), reader);
                obj.index = reader.ReadInt32();
                break;
            case 2:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Level(), reader);
                obj.time = reader.ReadInt32();
                break;
            case 3:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Level(), reader);
                // Same append-then-replace handling as Collection field 1. A packed run and a
                // single-element run for field 3 both add to one missionTypes array.
                var __missionTypesTmp = obj.missionTypes;
        System.Collections.Generic.List<int> __missionTypes_tmp_list3 = null;
        {
            __missionTypes_tmp_list3 = new System.Collections.Generic.List<int>();
            if(__missionTypesTmp != null) {
                foreach(var item in __missionTypesTmp) __missionTypes_tmp_list3.Add(item);
            }
            if(reader.WireType == WireType.String) { // packed array
                SubItemToken length = ProtoReader.StartSubItem(reader);
                while(ProtoReader.HasSubValue(WireType.Variant, reader)) __missionTypes_tmp_list3.Add(reader.ReadInt32());
                ProtoReader.EndSubItem(length, reader);
            } else { // single elements
                int __field = reader.FieldNumber;
                do {
                    __missionTypes_tmp_list3.Add(reader.ReadInt32());
                } while(reader.TryReadFieldHeader(__field));
            }
            __missionTypesTmp = __missionTypes_tmp_list3.ToArray();
        }
            if(__missionTypesTmp != null) obj.missionTypes = __missionTypesTmp;
        break;
            case 4:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Level(), reader);
                var __missionAmountsTmp = obj.missionAmounts;
        System.Collections.Generic.List<int> __missionAmounts_tmp_list4 = null;
        {
            __missionAmounts_tmp_list4 = new System.Collections.Generic.List<int>();
            if(__missionAmountsTmp != null) {
                foreach(var item in __missionAmountsTmp) __missionAmounts_tmp_list4.Add(item);
            }
            if(reader.WireType == WireType.String) { // packed array
                SubItemToken length = ProtoReader.StartSubItem(reader);
                while(ProtoReader.HasSubValue(WireType.Variant, reader)) __missionAmounts_tmp_list4.Add(reader.ReadInt32());
                ProtoReader.EndSubItem(length, reader);
            } else { // single elements
                int __field = reader.FieldNumber;
                do {
                    __missionAmounts_tmp_list4.Add(reader.ReadInt32());
                } while(reader.TryReadFieldHeader(__field));
            }
            __missionAmountsTmp = __missionAmounts_tmp_list4.ToArray();
        }
            if(__missionAmountsTmp != null) obj.missionAmounts = __missionAmountsTmp;
        break;
            case 5:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Level(), reader);
                var __starScoresTmp = obj.starScores;
        System.Collections.Generic.List<int> __starScores_tmp_list5 = null;
        {
            __starScores_tmp_list5 = new System.Collections.Generic.List<int>();
            if(__starScoresTmp != null) {
                foreach(var item in __starScoresTmp) __starScores_tmp_list5.Add(item);
            }
            if(reader.WireType == WireType.String) { // packed array
                SubItemToken length = ProtoReader.StartSubItem(reader);
                while(ProtoReader.HasSubValue(WireType.Variant, reader)) __starScores_tmp_list5.Add(reader.ReadInt32());
                ProtoReader.EndSubItem(length, reader);
            } else { // single elements
                int __field = reader.FieldNumber;
                do {
                    __starScores_tmp_list5.Add(reader.ReadInt32());
                } while(reader.TryReadFieldHeader(__field));
            }
            __starScoresTmp = __starScores_tmp_list5.ToArray();
        }
            if(__starScoresTmp != null) obj.starScores = __starScoresTmp;
        break;
            case 6:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Level(), reader);
                var __tileSetTmp = obj.tileSet;
        System.Collections.Generic.List<int> __tileSet_tmp_list6 = null;
        {
            __tileSet_tmp_list6 = new System.Collections.Generic.List<int>();
            if(__tileSetTmp != null) {
                foreach(var item in __tileSetTmp) __tileSet_tmp_list6.Add(item);
            }
            if(reader.WireType == WireType.String) { // packed array
                SubItemToken length = ProtoReader.StartSubItem(reader);
                while(ProtoReader.HasSubValue(WireType.Variant, reader)) __tileSet_tmp_list6.Add(reader.ReadInt32());
                ProtoReader.EndSubItem(length, reader);
            } else { // single elements
                int __field = reader.FieldNumber;
                do {
                    __tileSet_tmp_list6.Add(reader.ReadInt32());
                } while(reader.TryReadFieldHeader(__field));
            }
            __tileSetTmp = __tileSet_tmp_list6.ToArray();
        }
            if(__tileSetTmp != null) obj.tileSet = __tileSetTmp;
        break;
            case 7:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Level(), reader);
                var __spTileSetTmp = obj.spTileSet;
        System.Collections.Generic.List<bool> __spTileSet_tmp_list7 = null;
        {
            __spTileSet_tmp_list7 = new System.Collections.Generic.List<bool>();
            if(__spTileSetTmp != null) {
                foreach(var item in __spTileSetTmp) __spTileSet_tmp_list7.Add(item);
            }
            // Packed booleans are read as varints inside one length prefix, the same way as the
            // int arrays.
            if(reader.WireType == WireType.String) { // packed array
                SubItemToken length = ProtoReader.StartSubItem(reader);
                while(ProtoReader.HasSubValue(WireType.Variant, reader)) __spTileSet_tmp_list7.Add(reader.ReadBoolean());
                ProtoReader.EndSubItem(length, reader);
            } else { // single elements
                int __field = reader.FieldNumber;
                do {
                    __spTileSet_tmp_list7.Add(reader.ReadBoolean());
                } while(reader.TryReadFieldHeader(__field));
            }
            __spTileSetTmp = __spTileSet_tmp_list7.ToArray();
        }
            if(__spTileSetTmp != null) obj.spTileSet = __spTileSetTmp;
        break;
            case 22:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Level(), reader);
                var __tilesTmp = obj.tiles;
        System.Collections.Generic.List<string> __tiles_tmp_list8 = null;
        {
            // As with rewardTypes, the string for the consumed header is read before the list is
            // built, then placed after any existing tiles.
            var __tiles_tmp_string = reader.ReadString();
            __tiles_tmp_list8 = new System.Collections.Generic.List<string>();
             if(__tilesTmp != null) foreach(var item in __tilesTmp) __tiles_tmp_list8.Add(item);  __tiles_tmp_list8.Add(__tiles_tmp_string);
            int __field = reader.FieldNumber;
            while(reader.TryReadFieldHeader(__field)) {
                __tiles_tmp_list8.Add(reader.ReadString());
            }
            __tilesTmp = __tiles_tmp_list8.ToArray();
        }
            if(__tilesTmp != null) obj.tiles = __tilesTmp;
        break;
            case 99:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Level(), reader);
                        {
            var tmp = reader.ReadString();
            if(tmp != null) obj.key = tmp;
        } break;
            default:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Level(), reader);
                reader.SkipField();
                break;
        }
        if(obj == null) ProtoReader.NoteObject(obj = new Data.Level(), reader);

        return obj;
    }
    /// <summary>
    /// The scalar fields 1 to 7 come first, then nested Level messages under 20 and Collection
    /// messages under 30. Null elements in levels or collections are skipped.
    /// </summary>
    static void Write(Data.Package obj, ProtoWriter writer) {
        if(obj.GetType() != typeof(Data.Package)) TypeModel.ThrowUnexpectedSubtype(typeof(Data.Package), obj.GetType());
            if(obj.key != null) {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(obj.key, writer);
        }
        if(obj.display != null) {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString(obj.display, writer);
        }
        // needStarCount and maxBoardSize are omitted when zero, and isPublished and isPremiumPack
        // when false. On load these stay at whatever value obj already holds.
        if(obj.needStarCount != default(int)) {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteInt32(obj.needStarCount, writer);
        }
        if(obj.maxBoardSize != default(int)) {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
            ProtoWriter.WriteInt32(obj.maxBoardSize, writer);
        }
        if(obj.isPublished != default(bool)) {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(obj.isPublished, writer);
        }
        if(obj.isPremiumPack != default(bool)) {
            ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(obj.isPremiumPack, writer);
        }
        if(obj.id != null) {
            ProtoWriter.WriteFieldHeader(7, WireType.String, writer);
            ProtoWriter.WriteString(obj.id, writer);
        }
        // Each non-null Level and Collection element becomes its own length-delimited sub-message,
        // each with its own header.
        if(obj.levels != null) {
            foreach(var subItem in obj.levels) {
        if(subItem != null) {
            ProtoWriter.WriteFieldHeader(20, WireType.String, writer);
                SubItemToken token = ProtoWriter.StartSubItem(subItem, writer);
                Write(subItem, writer);
                ProtoWriter.EndSubItem(token, writer);
        }
}
        }
        if(obj.collections != null) {
            foreach(var subItem in obj.collections) {
        if(subItem != null) {
            ProtoWriter.WriteFieldHeader(30, WireType.String, writer);
                SubItemToken token = ProtoWriter.StartSubItem(subItem, writer);
                Write(subItem, writer);
                ProtoWriter.EndSubItem(token, writer);
        }
}
        }

    }
    /// <summary>
    /// The scalar fields 1 to 7 are overwritten when present. The nested arrays under 20 and 30
    /// append new instances after any the object already holds.
    /// </summary>
    static Data.Package Read(Data.Package obj, ProtoReader reader) {
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0) switch(fieldNumber) {
            case 1:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Package(), reader);
                        {
            var tmp = reader.ReadString();
            if(tmp != null) obj.key = tmp;
        } break;
            case 2:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Package(), reader);
                        {
            var tmp = reader.ReadString();
            if(tmp != null) obj.display = tmp;
        } break;
            case 3:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Package(), reader);
                obj.needStarCount = reader.ReadInt32();
                break;
            case 4:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Package(), reader);
                obj.maxBoardSize = reader.ReadInt32();
                break;
            case 5:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Package(), reader);
                obj.isPublished = reader.ReadBoolean();
                break;
            case 6:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Package(), reader);
                obj.isPremiumPack = reader.ReadBoolean();
                break;
            case 7:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Package(), reader);
                        {
            var tmp = reader.ReadString();
            if(tmp != null) obj.id = tmp;
        } break;
            case 20:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Package(), reader);
                var __levelsTmp = obj.levels;
        System.Collections.Generic.List<Data.Level> __levels_tmp_list9 = null;
        {
            __levels_tmp_list9 = new System.Collections.Generic.List<Data.Level>();
            if(__levelsTmp != null) {
                foreach(var item in __levelsTmp) __levels_tmp_list9.Add(item);
            }
            // Each Level element starts from a fresh instance, so data from one element never
            // merges into another.
            int __field = reader.FieldNumber;
            do {
                // construct; populate; add
                SubItemToken length = ProtoReader.StartSubItem(reader);
                var newItem = Read((Data.Level)null, reader);
                ProtoReader.EndSubItem(length, reader);
                __levels_tmp_list9.Add(newItem);
            } while(reader.TryReadFieldHeader(__field));
            __levelsTmp = __levels_tmp_list9.ToArray();
        }
            if(__levelsTmp != null) obj.levels = __levelsTmp;
        break;
            // Each Collection element is read into a new instance bounded by its own sub-item. Its
            // field-1 ints therefore belong only to that element, even when the whole run appends
            // to existing collections.
            case 30:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Package(), reader);
                var __collectionsTmp = obj.collections;
        System.Collections.Generic.List<Data.Collection> __collections_tmp_list10 = null;
        {
            __collections_tmp_list10 = new System.Collections.Generic.List<Data.Collection>();
            if(__collectionsTmp != null) {
                foreach(var item in __collectionsTmp) __collections_tmp_list10.Add(item);
            }
            int __field = reader.FieldNumber;
            do {
                // construct; populate; add
                SubItemToken length = ProtoReader.StartSubItem(reader);
                var newItem = Read((Data.Collection)null, reader);
                ProtoReader.EndSubItem(length, reader);
                __collections_tmp_list10.Add(newItem);
            } while(reader.TryReadFieldHeader(__field));
            __collectionsTmp = __collections_tmp_list10.ToArray();
        }
            if(__collectionsTmp != null) obj.collections = __collectionsTmp;
        break;
            default:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Package(), reader);
                reader.SkipField();
                break;
        }
        if(obj == null) ProtoReader.NoteObject(obj = new Data.Package(), reader);

        return obj;
    }
    /// <summary>
    /// gameData (1) and character (3) are written as one nested message each, and packages (2),
    /// characterItems (4) and dailyPacks (5) as one nested message per non-null element. A Root
    /// whose members are all null gives an empty message.
    /// </summary>
    static void Write(Data.Root obj, ProtoWriter writer) {
        if(obj.GetType() != typeof(Data.Root)) TypeModel.ThrowUnexpectedSubtype(typeof(Data.Root), obj.GetType());
            if(obj.gameData != null) {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(obj.gameData, writer);
            Write(obj.gameData, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        if(obj.packages != null) {
            foreach(var subItem in obj.packages) {
        if(subItem != null) {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                SubItemToken token = ProtoWriter.StartSubItem(subItem, writer);
                Write(subItem, writer);
                ProtoWriter.EndSubItem(token, writer);
        }
}
        }
        if(obj.character != null) {
            ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(obj.character, writer);
            Write(obj.character, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        if(obj.characterItems != null) {
            foreach(var subItem in obj.characterItems) {
        if(subItem != null) {
            ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
                SubItemToken token = ProtoWriter.StartSubItem(subItem, writer);
                Write(subItem, writer);
                ProtoWriter.EndSubItem(token, writer);
        }
}
        }
        if(obj.dailyPacks != null) {
            foreach(var subItem in obj.dailyPacks) {
        if(subItem != null) {
            ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
                SubItemToken token = ProtoWriter.StartSubItem(subItem, writer);
                Write(subItem, writer);
                ProtoWriter.EndSubItem(token, writer);
        }
}
        }

    }
    /// <summary>
    /// Entry point for a whole data tree. Single nested members merge into existing instances, and
    /// nested arrays append new instances.
    /// </summary>
    static Data.Root Read(Data.Root obj, ProtoReader reader) {
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0) switch(fieldNumber) {
            case 1:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Root(), reader);
                // The existing gameData, if any, is passed to Read, so incoming fields merge into
                // it. Read never returns null, so the null check below always passes and the
                // result is stored.
                var __gameData = obj.gameData;
                SubItemToken __tmp_token0 = ProtoReader.StartSubItem(reader);
                __gameData = Read(__gameData, reader);
                ProtoReader.EndSubItem(__tmp_token0, reader);
                if(__gameData != null) obj.gameData = __gameData;
                break;
            case 2:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Root(), reader);
                // Each Package is read from null into a new instance and appended after any
                // packages already present. Its own levels and collections are read recursively
                // inside its sub-item.
                var __packagesTmp = obj.packages;
        System.Collections.Generic.List<Data.Package> __packages_tmp_list11 = null;
        {
            __packages_tmp_list11 = new System.Collections.Generic.List<Data.Package>();
            if(__packagesTmp != null) {
                foreach(var item in __packagesTmp) __packages_tmp_list11.Add(item);
            }
            int __field = reader.FieldNumber;
            do {
                // construct; populate; add
                SubItemToken length = ProtoReader.StartSubItem(reader);
                var newItem = Read((Data.Package)null, reader);
                ProtoReader.EndSubItem(length, reader);
                __packages_tmp_list11.Add(newItem);
            } while(reader.TryReadFieldHeader(__field));
            __packagesTmp = __packages_tmp_list11.ToArray();
        }
            if(__packagesTmp != null) obj.packages = __packagesTmp;
        break;
            case 3:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Root(), reader);
                // Same merge as gameData: an existing character is updated in place rather than
                // replaced by a new one.
                var __character = obj.character;
                SubItemToken __tmp_token1 = ProtoReader.StartSubItem(reader);
                __character = Read(__character, reader);
                ProtoReader.EndSubItem(__tmp_token1, reader);
                if(__character != null) obj.character = __character;
                break;
            case 4:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Root(), reader);
                // characterItems and dailyPacks use the same append pattern as packages, with one
                // sub-item bracket per element.
                var __characterItemsTmp = obj.characterItems;
        System.Collections.Generic.List<Data.CharacterItem> __characterItems_tmp_list12 = null;
        {
            __characterItems_tmp_list12 = new System.Collections.Generic.List<Data.CharacterItem>();
            if(__characterItemsTmp != null) {
                foreach(var item in __characterItemsTmp) __characterItems_tmp_list12.Add(item);
            }
            int __field = reader.FieldNumber;
            do {
                // construct; populate; add
                SubItemToken length = ProtoReader.StartSubItem(reader);
                var newItem = Read((Data.CharacterItem)null, reader);
                ProtoReader.EndSubItem(length, reader);
                __characterItems_tmp_list12.Add(newItem);
            } while(reader.TryReadFieldHeader(__field));
            __characterItemsTmp = __characterItems_tmp_list12.ToArray();
        }
            if(__characterItemsTmp != null) obj.characterItems = __characterItemsTmp;
        break;
            case 5:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Root(), reader);
                var __dailyPacksTmp = obj.dailyPacks;
        System.Collections.Generic.List<Data.DailyPack> __dailyPacks_tmp_list13 = null;
        {
            __dailyPacks_tmp_list13 = new System.Collections.Generic.List<Data.DailyPack>();
            if(__dailyPacksTmp != null) {
                foreach(var item in __dailyPacksTmp) __dailyPacks_tmp_list13.Add(item);
            }
            int __field = reader.FieldNumber;
            do {
                // construct; populate; add
                SubItemToken length = ProtoReader.StartSubItem(reader);
                var newItem = Read((Data.DailyPack)null, reader);
                ProtoReader.EndSubItem(length, reader);
                __dailyPacks_tmp_list13.Add(newItem);
            } while(reader.TryReadFieldHeader(__field));
            __dailyPacksTmp = __dailyPacks_tmp_list13.ToArray();
        }
            if(__dailyPacksTmp != null) obj.dailyPacks = __dailyPacksTmp;
        break;
            default:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Root(), reader);
                reader.SkipField();
                break;
        }
        if(obj == null) ProtoReader.NoteObject(obj = new Data.Root(), reader);

        return obj;
    }
    /// <summary>
    /// Setting has no serialized members. Write only performs the exact-type check, so the
    /// enclosing message for a Setting is empty.
    /// </summary>
    static void Write(Data.Setting obj, ProtoWriter writer) {
        if(obj.GetType() != typeof(Data.Setting)) TypeModel.ThrowUnexpectedSubtype(typeof(Data.Setting), obj.GetType());
        }
    /// <summary>
    /// Every field is skipped, so Read only yields an instance: the one passed in, unchanged, or a
    /// new one.
    /// </summary>
    static Data.Setting Read(Data.Setting obj, ProtoReader reader) {
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0) switch(fieldNumber) {
            default:
                if(obj == null) ProtoReader.NoteObject(obj = new Data.Setting(), reader);
                reader.SkipField();
                break;
        }
        if(obj == null) ProtoReader.NoteObject(obj = new Data.Setting(), reader);

        return obj;
    }

    
    /// <summary>
    /// key comes from GetKeyImpl, so case k casts value to knownTypes[k]. Example: a Package has
    /// key 6 and reaches the Package Write. A key outside 0 to 8 matches no case and writes
    /// nothing.
    /// </summary>
    protected override void Serialize(int key, object value, ProtoWriter dest) {
        switch(key) {
            case 0: Write((Data.Character)value, dest); break;case 1: Write((Data.CharacterItem)value, dest); break;case 2: Write((Data.Collection)value, dest); break;case 3: Write((Data.DailyPack)value, dest); break;case 4: Write((Data.GameData)value, dest); break;case 5: Write((Data.Level)value, dest); break;case 6: Write((Data.Package)value, dest); break;case 7: Write((Data.Root)value, dest); break;case 8: Write((Data.Setting)value, dest); break;
        }
    }
    
    /// <summary>
    /// value is either an instance to merge into or null for a fresh object, and the matching Read
    /// returns it, creating it when null. Keys outside 0 to 8 return null.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoReader source) {
        switch(key) {
            case 0: return Read((Data.Character)value, source);case 1: return Read((Data.CharacterItem)value, source);case 2: return Read((Data.Collection)value, source);case 3: return Read((Data.DailyPack)value, source);case 4: return Read((Data.GameData)value, source);case 5: return Read((Data.Level)value, source);case 6: return Read((Data.Package)value, source);case 7: return Read((Data.Root)value, source);case 8: return Read((Data.Setting)value, source);
            default: return null;
        }
    }
    
    /// <summary>
    /// No setup is needed, because the type list is a static field and every read and write helper
    /// is static.
    /// </summary>
    public DataBuilder() {
    }

}
