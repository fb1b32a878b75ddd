using System;
using System.Collections.Generic;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    partial class ServerNode
    {
        // The tables read by DecodeString (ServerNode.ConnectedState.cs), built from the entries of
        // "ServerNode.DecodeString" in StringTable.txt (id = offset into CharTable).
        // The initialisers run in this textual order: the key first, then the cache, then the table.
        private static readonly object syncLock = "go1984Silverlight.ServerNode".ToCharArray();
        private static readonly object StringTable = new string[global::weldavia.SL.Core.Internal.StringTable.EntriesOf("ServerNode.DecodeString").Length];
        private static readonly object CharTable = BuildCharTable((char[])syncLock, global::weldavia.SL.Core.Internal.StringTable.EntriesOf("ServerNode.DecodeString"));

        // Writes each entry at its offset so that DecodeString reads it back:
        // [offset] = mask, [offset+1] = header ^ mask, [offset+2] = slot ^ mask,
        // (long form: one more char, the low 15 bits of the length ^ mask), then the chars reversed and masked.
        private static char[] BuildCharTable(char[] key, KeyValuePair<long, string>[] entries)
        {
            int size = 0;
            foreach (KeyValuePair<long, string> entry in entries)
            {
                size = Math.Max(size, checked((int)entry.Key + 4 + entry.Value.Length));
            }
            char[] table = new char[size];
            int end = 0;
            for (int slot = 0; slot < entries.Length; slot++)
            {
                int offset = (int)entries[slot].Key;
                string text = entries[slot].Value;
                if (offset < end)
                {
                    throw new InvalidOperationException("StringTable.txt: ServerNode.DecodeString " + offset + " overlaps the entry before it");
                }
                char mask = (char)((0x5A3C + 0x0107 * slot) & 0xFFFF);
                int length = text.Length;
                int position = offset + 3;
                int header;
                if (length < 0x8000)
                {
                    header = (length & 31) | ((length & 0x7FE0) << 1);
                }
                else
                {
                    int high = length >> 15;
                    header = (high & 31) | ((high & 0x7FE0) << 1) | 32;
                    table[position++] = (char)((length & 0x7FFF) ^ mask);
                }
                table[offset] = mask;
                table[offset + 1] = (char)(header ^ mask);
                table[offset + 2] = (char)(slot ^ mask);
                for (int i = 1; i <= length; i++)
                {
                    table[position + length - i] = (char)(text[i - 1] ^ mask ^ key[(i + position + 17) % key.Length]);
                }
                end = position + length;
            }
            return table;
        }
    }
}
