/*
 * Serves a fixed set of texts, kept as position-masked UTF-8 bytes, each through its own numbered
 * accessor. The static constructor allocates a 465-slot cache and unmasks the byte array in place,
 * so the array holds plain UTF-8 before any accessor can run. Each LoadStringN returns its cache
 * slot when that slot is filled. Otherwise it calls DecodeString with a hard-coded slot, start
 * offset and byte count, and DecodeString converts that span and fills the slot. The spans sit
 * back to back in slot order, so the three numbers in every accessor must stay consistent with the
 * byte layout and with each other.
 */
namespace App.Resources
{
    /// <summary>
    /// Encoded string table. Each accessor decodes its text on first use and caches it.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    internal class ResourceStrings
    {
        /// <summary>
        /// After the static constructor runs, this array holds unmasked UTF-8 text, not the masked
        /// form it starts with. The constructor rewrites it in place and nothing masks it again.
        /// The array is internal and writable, so a change to its contents from elsewhere in the
        /// assembly alters any string not yet cached. The offsets hard-coded in the accessors are
        /// positions in this array. Unmasking changes bytes one for one, so those positions are the
        /// same before and after.
        /// </summary>
        internal static byte[]? EncodedBytes;          // xored byte lookup table
        /// <summary>
        /// Slot N holds the text for LoadStringN once it has been decoded, and null means not yet
        /// decoded. The null! initializer only quiets the nullable checker; the static constructor
        /// replaces it with a 465-element array, so slots 0 through 464 exist. The accessors test
        /// for null rather than keeping a separate flag, so a slot that is set back to null is
        /// simply decoded again on the next call.
        /// </summary>
        internal static string?[] StringCache = null!;  // cache string decoded from byte position

        /// <summary>
        /// Builds the string for one slot and caches it. id picks the cache slot, index is the
        /// first byte in EncodedBytes, and size is a count of bytes, not characters. The method
        /// reads the array as already unmasked, so it relies on the static constructor having
        /// finished, which the runtime guarantees before any static member of this class is used.
        /// It has no bounds check of its own: a span running past the end of the array makes
        /// Encoding.GetString throw ArgumentOutOfRangeException, and nothing is cached.
        /// </summary>
        private static string DecodeString(int id, int index, int size)
        {
            // Because this is UTF-8 decoding, size counts bytes. A 3-byte span may yield three
            // ASCII characters or a single character that takes three bytes, so string length and
            // size differ whenever non-ASCII text is stored. A span that cuts through a multi-byte
            // sequence is not rejected; Encoding.UTF8 substitutes the replacement character for
            // the broken bytes, so every count must end on a character boundary.
            string vs = System.Text.Encoding.UTF8.GetString(EncodedBytes!, index, size);
            // Storing the string before returning it is what makes later calls to the same
            // accessor skip decoding. Two threads that both find the slot empty each decode the
            // span and write a string with equal contents, and the last write stays in the slot.
            StringCache[id] = vs;
            // Returns the fresh instance. Callers that hit the cache later get the stored object,
            // which is this same one unless another call has overwritten the slot in the meantime.
            return vs;
        }

        /// <summary>
        /// First entry: slot 0, bytes 0 through 19. The ?? operator returns the cached string when
        /// the slot is non-null and otherwise evaluates DecodeString, which both fills slot 0 and
        /// yields the value. So the first call decodes and every later call is a single array read.
        /// </summary>
        public static string LoadString0() => StringCache[0] ?? DecodeString(0, 0, 20);
        /// <summary>
        /// Offsets chain from the entry above. Slot 0 covered 20 bytes starting at 0, so slot 1
        /// starts at 0 + 20 = 20 and its 19 bytes run to 38. Growing or shrinking any entry means
        /// moving the start of every entry after it.
        /// </summary>
        public static string LoadString1() => StringCache[1] ?? DecodeString(1, 20, 19);
        /// <summary>
        /// Slot 2 starts at 20 + 19 = 39 and its 16 bytes end at 54, which leaves 55 as the start
        /// of slot 3.
        /// </summary>
        public static string LoadString2() => StringCache[2] ?? DecodeString(2, 39, 16);
        /// <summary>
        /// One of the longer spans: 175 bytes from 55, so slot 4 must start at 55 + 175 = 230.
        /// Since this is UTF-8, the resulting string has at most 175 characters, and fewer if any
        /// multi-byte characters are present.
        /// </summary>
        public static string LoadString3() => StringCache[3] ?? DecodeString(3, 55, 175);
        /// <summary>
        /// Starts at 230, the end of the 175-byte span above; 230 + 58 = 288 is where slot 5
        /// begins.
        /// </summary>
        public static string LoadString4() => StringCache[4] ?? DecodeString(4, 230, 58);
        /// <summary>
        /// 288 + 60 = 348, which matches the start of slot 6 on the next line.
        /// </summary>
        public static string LoadString5() => StringCache[5] ?? DecodeString(5, 288, 60);
        /// <summary>
        /// Slot 6 covers 348 through 381, and slot 7 follows at 348 + 34 = 382.
        /// </summary>
        public static string LoadString6() => StringCache[6] ?? DecodeString(6, 348, 34);
        /// <summary>
        /// Slot 7 is 15 bytes from 382; 382 + 15 = 397, where slot 8 starts.
        /// </summary>
        public static string LoadString7() => StringCache[7] ?? DecodeString(7, 382, 15);
        /// <summary>
        /// 397 + 28 = 425, the start of the 277-byte span for slot 9.
        /// </summary>
        public static string LoadString8() => StringCache[8] ?? DecodeString(8, 397, 28);
        /// <summary>
        /// Slot 9's span is larger than any above it: 277 bytes from 425, ending at 701. Slot 10
        /// starts at 425 + 277 = 702.
        /// </summary>
        public static string LoadString9() => StringCache[9] ?? DecodeString(9, 425, 277);
        /// <summary>
        /// 702 + 113 = 815, the start of slot 11 below.
        /// </summary>
        public static string LoadString10() => StringCache[10] ?? DecodeString(10, 702, 113);
        /// <summary>
        /// 815 + 29 = 844 gives the start of slot 12.
        /// </summary>
        public static string LoadString11() => StringCache[11] ?? DecodeString(11, 815, 29);
        public static string LoadString12() => StringCache[12] ?? DecodeString(12, 844, 19);
        public static string LoadString13() => StringCache[13] ?? DecodeString(13, 863, 21);
        public static string LoadString14() => StringCache[14] ?? DecodeString(14, 884, 24);
        public static string LoadString15() => StringCache[15] ?? DecodeString(15, 908, 19);
        public static string LoadString16() => StringCache[16] ?? DecodeString(16, 927, 24);
        public static string LoadString17() => StringCache[17] ?? DecodeString(17, 951, 20);
        public static string LoadString18() => StringCache[18] ?? DecodeString(18, 971, 19);
        public static string LoadString19() => StringCache[19] ?? DecodeString(19, 990, 25);
        /// <summary>
        /// Slot 20 takes 29 bytes from 1015, so slot 21 starts at 1015 + 29 = 1044.
        /// </summary>
        public static string LoadString20() => StringCache[20] ?? DecodeString(20, 1015, 29);
        /// <summary>
        /// Slot 21 spans 89 bytes from 1044; 1044 + 89 = 1133 is the start of slot 22.
        /// </summary>
        public static string LoadString21() => StringCache[21] ?? DecodeString(21, 1044, 89);
        public static string LoadString22() => StringCache[22] ?? DecodeString(22, 1133, 26);
        /// <summary>
        /// 1159 + 49 = 1208, the start of slot 24.
        /// </summary>
        public static string LoadString23() => StringCache[23] ?? DecodeString(23, 1159, 49);
        public static string LoadString24() => StringCache[24] ?? DecodeString(24, 1208, 30);
        /// <summary>
        /// Each accessor differs from the others only in its constants. The index in
        /// StringCache[...] and the first DecodeString argument must be the same number. If they
        /// differ, the accessor checks one slot but fills another, so it decodes on every call and
        /// overwrites a slot that belongs to a different accessor.
        /// </summary>
        public static string LoadString25() => StringCache[25] ?? DecodeString(25, 1238, 45);
        public static string LoadString26() => StringCache[26] ?? DecodeString(26, 1283, 49);
        /// <summary>
        /// Slot 27 is 60 bytes from 1332, ending at 1391. Slot 28's 78 bytes then start at 1392 and
        /// end at 1469.
        /// </summary>
        public static string LoadString27() => StringCache[27] ?? DecodeString(27, 1332, 60);
        public static string LoadString28() => StringCache[28] ?? DecodeString(28, 1392, 78);
        public static string LoadString29() => StringCache[29] ?? DecodeString(29, 1470, 34);
        /// <summary>
        /// Slot 30 takes 96 bytes from 1504, so slot 31 starts at 1504 + 96 = 1600.
        /// </summary>
        public static string LoadString30() => StringCache[30] ?? DecodeString(30, 1504, 96);
        public static string LoadString31() => StringCache[31] ?? DecodeString(31, 1600, 28);
        /// <summary>
        /// 1628 + 65 = 1693 gives the start of slot 33.
        /// </summary>
        public static string LoadString32() => StringCache[32] ?? DecodeString(32, 1628, 65);
        public static string LoadString33() => StringCache[33] ?? DecodeString(33, 1693, 22);
        public static string LoadString34() => StringCache[34] ?? DecodeString(34, 1715, 31);
        /// <summary>
        /// A 3-byte span covering 1746 to 1748; slot 36 starts right after it, at 1749.
        /// </summary>
        public static string LoadString35() => StringCache[35] ?? DecodeString(35, 1746, 3);
        /// <summary>
        /// Slots 36 and 37 are 43 and 42 bytes long: 1749 + 43 = 1792, and 1792 + 42 = 1834 for
        /// slot 38.
        /// </summary>
        public static string LoadString36() => StringCache[36] ?? DecodeString(36, 1749, 43);
        public static string LoadString37() => StringCache[37] ?? DecodeString(37, 1792, 42);
        public static string LoadString38() => StringCache[38] ?? DecodeString(38, 1834, 31);
        /// <summary>
        /// 1865 + 57 = 1922, the start of slot 40.
        /// </summary>
        public static string LoadString39() => StringCache[39] ?? DecodeString(39, 1865, 57);
        /// <summary>
        /// Slot 40 ends at 1922 + 47 - 1 = 1968, so slot 41 starts at 1969.
        /// </summary>
        public static string LoadString40() => StringCache[40] ?? DecodeString(40, 1922, 47);
        /// <summary>
        /// A single byte at 1969. A 1-byte UTF-8 span can form at most one character, and no byte
        /// at or above 0x80 is a complete UTF-8 character on its own, so this byte has to unmask to
        /// an ASCII value to give a real character. Slot 42 begins at 1970.
        /// </summary>
        public static string LoadString41() => StringCache[41] ?? DecodeString(41, 1969, 1);
        /// <summary>
        /// Zero-length entry: index 1970, size 0. GetString with a zero count returns an empty
        /// string, which is non-null, so the slot still counts as cached and later calls skip
        /// DecodeString. Because this span consumes no bytes, slot 43 below begins at the same
        /// offset, 1970.
        /// </summary>
        public static string LoadString42() => StringCache[42] ?? DecodeString(42, 1970, 0);
        /// <summary>
        /// Shares start offset 1970 with slot 42, which is consistent only because slot 42 reads
        /// nothing. Its 21 bytes end at 1990, and slot 44 starts at 1991.
        /// </summary>
        public static string LoadString43() => StringCache[43] ?? DecodeString(43, 1970, 21);
        /// <summary>
        /// 1991 + 21 = 2012, the start of slot 45.
        /// </summary>
        public static string LoadString44() => StringCache[44] ?? DecodeString(44, 1991, 21);
        public static string LoadString45() => StringCache[45] ?? DecodeString(45, 2012, 27);
        /// <summary>
        /// Slots 46 to 49 each take 7 bytes, so their starts step by 7: 2039, 2046, 2053 and 2060.
        /// Slot 50 begins at 2060 + 7 = 2067.
        /// </summary>
        public static string LoadString46() => StringCache[46] ?? DecodeString(46, 2039, 7);
        public static string LoadString47() => StringCache[47] ?? DecodeString(47, 2046, 7);
        public static string LoadString48() => StringCache[48] ?? DecodeString(48, 2053, 7);
        public static string LoadString49() => StringCache[49] ?? DecodeString(49, 2060, 7);
        /// <summary>
        /// A run of three 5-byte spans, at 2067, 2072 and 2077, ending where slot 53 begins at
        /// 2082.
        /// </summary>
        public static string LoadString50() => StringCache[50] ?? DecodeString(50, 2067, 5);
        public static string LoadString51() => StringCache[51] ?? DecodeString(51, 2072, 5);
        public static string LoadString52() => StringCache[52] ?? DecodeString(52, 2077, 5);
        /// <summary>
        /// Three 4-byte spans at 2082, 2086 and 2090; slot 56 picks up at 2094.
        /// </summary>
        public static string LoadString53() => StringCache[53] ?? DecodeString(53, 2082, 4);
        public static string LoadString54() => StringCache[54] ?? DecodeString(54, 2086, 4);
        public static string LoadString55() => StringCache[55] ?? DecodeString(55, 2090, 4);
        /// <summary>
        /// Slot 56 is 9 bytes, from 2094 to 2102, and slot 57 starts at 2103.
        /// </summary>
        public static string LoadString56() => StringCache[56] ?? DecodeString(56, 2094, 9);
        public static string LoadString57() => StringCache[57] ?? DecodeString(57, 2103, 3);
        public static string LoadString58() => StringCache[58] ?? DecodeString(58, 2106, 6);
        /// <summary>
        /// Slot 59 reads 21 bytes from 2112, and slot 60 picks up at 2133.
        /// </summary>
        public static string LoadString59() => StringCache[59] ?? DecodeString(59, 2112, 21);
        public static string LoadString60() => StringCache[60] ?? DecodeString(60, 2133, 11);
        public static string LoadString61() => StringCache[61] ?? DecodeString(61, 2144, 7);
        /// <summary>
        /// Slot 62 spans 2151 to 2159, and 2151 + 9 = 2160 is the start of slot 63, a 3-byte entry.
        /// </summary>
        public static string LoadString62() => StringCache[62] ?? DecodeString(62, 2151, 9);
        public static string LoadString63() => StringCache[63] ?? DecodeString(63, 2160, 3);
        public static string LoadString64() => StringCache[64] ?? DecodeString(64, 2163, 4);
        public static string LoadString65() => StringCache[65] ?? DecodeString(65, 2167, 7);
        public static string LoadString66() => StringCache[66] ?? DecodeString(66, 2174, 6);
        /// <summary>
        /// 18 bytes from 2180 end at 2197; slot 68 starts at 2198.
        /// </summary>
        public static string LoadString67() => StringCache[67] ?? DecodeString(67, 2180, 18);
        public static string LoadString68() => StringCache[68] ?? DecodeString(68, 2198, 6);
        public static string LoadString69() => StringCache[69] ?? DecodeString(69, 2204, 12);
        public static string LoadString70() => StringCache[70] ?? DecodeString(70, 2216, 9);
        /// <summary>
        /// Slot 71 has 57 bytes from 2225, ending just before 2282, where slot 72 starts.
        /// </summary>
        public static string LoadString71() => StringCache[71] ?? DecodeString(71, 2225, 57);
        public static string LoadString72() => StringCache[72] ?? DecodeString(72, 2282, 24);
        public static string LoadString73() => StringCache[73] ?? DecodeString(73, 2306, 6);
        public static string LoadString74() => StringCache[74] ?? DecodeString(74, 2312, 21);
        public static string LoadString75() => StringCache[75] ?? DecodeString(75, 2333, 21);
        public static string LoadString76() => StringCache[76] ?? DecodeString(76, 2354, 6);
        /// <summary>
        /// Slot 77 spans 11 bytes from 2360. It is followed by three 5-byte spans at 2371, 2376 and
        /// 2381.
        /// </summary>
        public static string LoadString77() => StringCache[77] ?? DecodeString(77, 2360, 11);
        public static string LoadString78() => StringCache[78] ?? DecodeString(78, 2371, 5);
        public static string LoadString79() => StringCache[79] ?? DecodeString(79, 2376, 5);
        /// <summary>
        /// Every caller of an accessor gets the shared cached instance. Strings are immutable, so
        /// handing the same object to all callers cannot let one caller change the text another one
        /// sees.
        /// </summary>
        public static string LoadString80() => StringCache[80] ?? DecodeString(80, 2381, 5);
        public static string LoadString81() => StringCache[81] ?? DecodeString(81, 2386, 4);
        /// <summary>
        /// Slot 82 reads 15 bytes from 2390, so slot 83 starts at 2405.
        /// </summary>
        public static string LoadString82() => StringCache[82] ?? DecodeString(82, 2390, 15);
        public static string LoadString83() => StringCache[83] ?? DecodeString(83, 2405, 4);
        public static string LoadString84() => StringCache[84] ?? DecodeString(84, 2409, 6);
        /// <summary>
        /// 2415 + 21 = 2436, the start of slot 86.
        /// </summary>
        public static string LoadString85() => StringCache[85] ?? DecodeString(85, 2415, 21);
        public static string LoadString86() => StringCache[86] ?? DecodeString(86, 2436, 7);
        public static string LoadString87() => StringCache[87] ?? DecodeString(87, 2443, 18);
        public static string LoadString88() => StringCache[88] ?? DecodeString(88, 2461, 10);
        public static string LoadString89() => StringCache[89] ?? DecodeString(89, 2471, 24);
        public static string LoadString90() => StringCache[90] ?? DecodeString(90, 2495, 13);
        public static string LoadString91() => StringCache[91] ?? DecodeString(91, 2508, 24);
        /// <summary>
        /// Slots 92, 93 and 94 are short spans of 4, 3 and 4 bytes at 2532, 2536 and 2539. They end
        /// at 2542, and slot 95 starts at 2543.
        /// </summary>
        public static string LoadString92() => StringCache[92] ?? DecodeString(92, 2532, 4);
        public static string LoadString93() => StringCache[93] ?? DecodeString(93, 2536, 3);
        public static string LoadString94() => StringCache[94] ?? DecodeString(94, 2539, 4);
        public static string LoadString95() => StringCache[95] ?? DecodeString(95, 2543, 13);
        public static string LoadString96() => StringCache[96] ?? DecodeString(96, 2556, 3);
        /// <summary>
        /// 21 bytes from 2559 end at 2579; slot 98 starts at 2580.
        /// </summary>
        public static string LoadString97() => StringCache[97] ?? DecodeString(97, 2559, 21);
        public static string LoadString98() => StringCache[98] ?? DecodeString(98, 2580, 4);
        public static string LoadString99() => StringCache[99] ?? DecodeString(99, 2584, 12);
        public static string LoadString100() => StringCache[100] ?? DecodeString(100, 2596, 7);
        public static string LoadString101() => StringCache[101] ?? DecodeString(101, 2603, 8);
        /// <summary>
        /// A 2-byte span at 2611 and 2612. Two bytes decode to one character if they form a single
        /// two-byte UTF-8 sequence, or to two ASCII characters otherwise, so for well-formed text
        /// the string length here is one or two.
        /// </summary>
        public static string LoadString102() => StringCache[102] ?? DecodeString(102, 2611, 2);
        /// <summary>
        /// Resumes at 2611 + 2 = 2613 and runs 18 bytes to 2630.
        /// </summary>
        public static string LoadString103() => StringCache[103] ?? DecodeString(103, 2613, 18);
        public static string LoadString104() => StringCache[104] ?? DecodeString(104, 2631, 16);
        public static string LoadString105() => StringCache[105] ?? DecodeString(105, 2647, 10);
        public static string LoadString106() => StringCache[106] ?? DecodeString(106, 2657, 9);
        public static string LoadString107() => StringCache[107] ?? DecodeString(107, 2666, 13);
        /// <summary>
        /// 2908 + 14 = 2922, the start of slot 129.
        /// </summary>
        public static string LoadString108() => StringCache[108] ?? DecodeString(108, 2679, 7);
        public static string LoadString109() => StringCache[109] ?? DecodeString(109, 2686, 5);
        public static string LoadString110() => StringCache[110] ?? DecodeString(110, 2691, 16);
        public static string LoadString111() => StringCache[111] ?? DecodeString(111, 2707, 7);
        public static string LoadString112() => StringCache[112] ?? DecodeString(112, 2714, 18);
        public static string LoadString113() => StringCache[113] ?? DecodeString(113, 2732, 9);
        /// <summary>
        /// Slot 114 takes 28 bytes from 2741, so slot 115 starts at 2741 + 28 = 2769.
        /// </summary>
        public static string LoadString114() => StringCache[114] ?? DecodeString(114, 2741, 28);
        public static string LoadString115() => StringCache[115] ?? DecodeString(115, 2769, 8);
        public static string LoadString116() => StringCache[116] ?? DecodeString(116, 2777, 21);
        public static string LoadString117() => StringCache[117] ?? DecodeString(117, 2798, 12);
        public static string LoadString118() => StringCache[118] ?? DecodeString(118, 2810, 7);
        public static string LoadString119() => StringCache[119] ?? DecodeString(119, 2817, 21);
        /// <summary>
        /// 2838 + 12 = 2850 gives the start of slot 121.
        /// </summary>
        public static string LoadString120() => StringCache[120] ?? DecodeString(120, 2838, 12);
        public static string LoadString121() => StringCache[121] ?? DecodeString(121, 2850, 7);
        public static string LoadString122() => StringCache[122] ?? DecodeString(122, 2857, 8);
        public static string LoadString123() => StringCache[123] ?? DecodeString(123, 2865, 13);
        public static string LoadString124() => StringCache[124] ?? DecodeString(124, 2878, 8);
        /// <summary>
        /// Another 1-byte span, at 2886; slot 126 continues at 2887.
        /// </summary>
        public static string LoadString125() => StringCache[125] ?? DecodeString(125, 2886, 1);
        public static string LoadString126() => StringCache[126] ?? DecodeString(126, 2887, 12);
        public static string LoadString127() => StringCache[127] ?? DecodeString(127, 2899, 9);
        public static string LoadString128() => StringCache[128] ?? DecodeString(128, 2908, 14);
        public static string LoadString129() => StringCache[129] ?? DecodeString(129, 2922, 9);
        /// <summary>
        /// These accessors take no arguments and never return null. They return either the cached
        /// value or DecodeString's result, and Encoding.GetString does not return null.
        /// </summary>
        public static string LoadString130() => StringCache[130] ?? DecodeString(130, 2931, 7);
        public static string LoadString131() => StringCache[131] ?? DecodeString(131, 2938, 13);
        /// <summary>
        /// Slot 132's 17 bytes from 2951 end at 2967; slot 133 starts at 2968.
        /// </summary>
        public static string LoadString132() => StringCache[132] ?? DecodeString(132, 2951, 17);
        public static string LoadString133() => StringCache[133] ?? DecodeString(133, 2968, 5);
        public static string LoadString134() => StringCache[134] ?? DecodeString(134, 2973, 21);
        public static string LoadString135() => StringCache[135] ?? DecodeString(135, 2994, 12);
        public static string LoadString136() => StringCache[136] ?? DecodeString(136, 3006, 3);
        /// <summary>
        /// 98 bytes from 3225, so slot 158 starts at 3225 + 98 = 3323.
        /// </summary>
        public static string LoadString137() => StringCache[137] ?? DecodeString(137, 3009, 3);
        public static string LoadString138() => StringCache[138] ?? DecodeString(138, 3012, 14);
        public static string LoadString139() => StringCache[139] ?? DecodeString(139, 3026, 5);
        public static string LoadString140() => StringCache[140] ?? DecodeString(140, 3031, 6);
        /// <summary>
        /// 3037 + 19 = 3056, the start of slot 142.
        /// </summary>
        public static string LoadString141() => StringCache[141] ?? DecodeString(141, 3037, 19);
        public static string LoadString142() => StringCache[142] ?? DecodeString(142, 3056, 15);
        public static string LoadString143() => StringCache[143] ?? DecodeString(143, 3071, 23);
        public static string LoadString144() => StringCache[144] ?? DecodeString(144, 3094, 5);
        /// <summary>
        /// Slot 145 takes 35 bytes from 3099. Slot 146 at 3134 is a 2-byte span.
        /// </summary>
        public static string LoadString145() => StringCache[145] ?? DecodeString(145, 3099, 35);
        public static string LoadString146() => StringCache[146] ?? DecodeString(146, 3134, 2);
        public static string LoadString147() => StringCache[147] ?? DecodeString(147, 3136, 9);
        public static string LoadString148() => StringCache[148] ?? DecodeString(148, 3145, 12);
        public static string LoadString149() => StringCache[149] ?? DecodeString(149, 3157, 4);
        public static string LoadString150() => StringCache[150] ?? DecodeString(150, 3161, 3);
        /// <summary>
        /// Slot 151 covers 15 bytes from 3164; slot 152 starts at 3179.
        /// </summary>
        public static string LoadString151() => StringCache[151] ?? DecodeString(151, 3164, 15);
        public static string LoadString152() => StringCache[152] ?? DecodeString(152, 3179, 4);
        public static string LoadString153() => StringCache[153] ?? DecodeString(153, 3183, 21);
        public static string LoadString154() => StringCache[154] ?? DecodeString(154, 3204, 6);
        public static string LoadString155() => StringCache[155] ?? DecodeString(155, 3210, 11);
        public static string LoadString156() => StringCache[156] ?? DecodeString(156, 3221, 4);
        public static string LoadString157() => StringCache[157] ?? DecodeString(157, 3225, 98);
        public static string LoadString158() => StringCache[158] ?? DecodeString(158, 3323, 20);
        /// <summary>
        /// Slot 159 spans 60 bytes from 3343, so slot 160 starts at 3403.
        /// </summary>
        public static string LoadString159() => StringCache[159] ?? DecodeString(159, 3343, 60);
        public static string LoadString160() => StringCache[160] ?? DecodeString(160, 3403, 21);
        public static string LoadString161() => StringCache[161] ?? DecodeString(161, 3424, 30);
        public static string LoadString162() => StringCache[162] ?? DecodeString(162, 3454, 21);
        public static string LoadString163() => StringCache[163] ?? DecodeString(163, 3475, 21);
        public static string LoadString164() => StringCache[164] ?? DecodeString(164, 3496, 21);
        /// <summary>
        /// Slot 165 is 11 bytes from 3517. It is followed by two 15-byte spans at 3528 and 3543,
        /// which end where slot 168 starts at 3558.
        /// </summary>
        public static string LoadString165() => StringCache[165] ?? DecodeString(165, 3517, 11);
        public static string LoadString166() => StringCache[166] ?? DecodeString(166, 3528, 15);
        public static string LoadString167() => StringCache[167] ?? DecodeString(167, 3543, 15);
        public static string LoadString168() => StringCache[168] ?? DecodeString(168, 3558, 18);
        /// <summary>
        /// 3576 + 8 = 3584, the start of slot 170.
        /// </summary>
        public static string LoadString169() => StringCache[169] ?? DecodeString(169, 3576, 8);
        public static string LoadString170() => StringCache[170] ?? DecodeString(170, 3584, 21);
        public static string LoadString171() => StringCache[171] ?? DecodeString(171, 3605, 6);
        public static string LoadString172() => StringCache[172] ?? DecodeString(172, 3611, 7);
        public static string LoadString173() => StringCache[173] ?? DecodeString(173, 3618, 6);
        /// <summary>
        /// Slots 174 and 175 are 2 and 1 bytes long, at 3624 and 3626, so slot 176 starts at 3627.
        /// </summary>
        public static string LoadString174() => StringCache[174] ?? DecodeString(174, 3624, 2);
        public static string LoadString175() => StringCache[175] ?? DecodeString(175, 3626, 1);
        public static string LoadString176() => StringCache[176] ?? DecodeString(176, 3627, 24);
        /// <summary>
        /// Slot 177 is 2 bytes at 3651; slot 178 starts at 3653.
        /// </summary>
        public static string LoadString177() => StringCache[177] ?? DecodeString(177, 3651, 2);
        public static string LoadString178() => StringCache[178] ?? DecodeString(178, 3653, 24);
        public static string LoadString179() => StringCache[179] ?? DecodeString(179, 3677, 21);
        /// <summary>
        /// 39 bytes from 3698 end at 3736; slot 181 starts at 3737.
        /// </summary>
        public static string LoadString180() => StringCache[180] ?? DecodeString(180, 3698, 39);
        public static string LoadString181() => StringCache[181] ?? DecodeString(181, 3737, 21);
        public static string LoadString182() => StringCache[182] ?? DecodeString(182, 3758, 21);
        public static string LoadString183() => StringCache[183] ?? DecodeString(183, 3779, 9);
        public static string LoadString184() => StringCache[184] ?? DecodeString(184, 3788, 10);
        public static string LoadString185() => StringCache[185] ?? DecodeString(185, 3798, 12);
        public static string LoadString186() => StringCache[186] ?? DecodeString(186, 3810, 13);
        /// <summary>
        /// Slot 187 reads 27 bytes from 3823, ending before 3850, where slot 188 starts.
        /// </summary>
        public static string LoadString187() => StringCache[187] ?? DecodeString(187, 3823, 27);
        public static string LoadString188() => StringCache[188] ?? DecodeString(188, 3850, 15);
        public static string LoadString189() => StringCache[189] ?? DecodeString(189, 3865, 6);
        public static string LoadString190() => StringCache[190] ?? DecodeString(190, 3871, 5);
        /// <summary>
        /// 3876 + 27 = 3903, the start of slot 192.
        /// </summary>
        public static string LoadString191() => StringCache[191] ?? DecodeString(191, 3876, 27);
        public static string LoadString192() => StringCache[192] ?? DecodeString(192, 3903, 15);
        public static string LoadString193() => StringCache[193] ?? DecodeString(193, 3918, 5);
        public static string LoadString194() => StringCache[194] ?? DecodeString(194, 3923, 5);
        public static string LoadString195() => StringCache[195] ?? DecodeString(195, 3928, 21);
        public static string LoadString196() => StringCache[196] ?? DecodeString(196, 3949, 18);
        public static string LoadString197() => StringCache[197] ?? DecodeString(197, 3967, 10);
        public static string LoadString198() => StringCache[198] ?? DecodeString(198, 3977, 8);
        public static string LoadString199() => StringCache[199] ?? DecodeString(199, 3985, 21);
        /// <summary>
        /// Two 27-byte spans: 4006 + 27 = 4033 for slot 201, and 4033 + 27 = 4060 for slot 202.
        /// </summary>
        public static string LoadString200() => StringCache[200] ?? DecodeString(200, 4006, 27);
        public static string LoadString201() => StringCache[201] ?? DecodeString(201, 4033, 27);
        public static string LoadString202() => StringCache[202] ?? DecodeString(202, 4060, 21);
        public static string LoadString203() => StringCache[203] ?? DecodeString(203, 4081, 5);
        public static string LoadString204() => StringCache[204] ?? DecodeString(204, 4086, 15);
        public static string LoadString205() => StringCache[205] ?? DecodeString(205, 4101, 15);
        public static string LoadString206() => StringCache[206] ?? DecodeString(206, 4116, 15);
        public static string LoadString207() => StringCache[207] ?? DecodeString(207, 4131, 17);
        /// <summary>
        /// Slot 208 reads 39 bytes from 4148, so slot 209 starts at 4187.
        /// </summary>
        public static string LoadString208() => StringCache[208] ?? DecodeString(208, 4148, 39);
        /// <summary>
        /// 4187 + 30 = 4217, the start of slot 210.
        /// </summary>
        public static string LoadString209() => StringCache[209] ?? DecodeString(209, 4187, 30);
        public static string LoadString210() => StringCache[210] ?? DecodeString(210, 4217, 15);
        public static string LoadString211() => StringCache[211] ?? DecodeString(211, 4232, 5);
        public static string LoadString212() => StringCache[212] ?? DecodeString(212, 4237, 9);
        /// <summary>
        /// Slots 213 to 215 are three 3-byte spans at 4246, 4249 and 4252. They are followed by
        /// four 9-byte spans at 4255, 4264, 4273 and 4282.
        /// </summary>
        public static string LoadString213() => StringCache[213] ?? DecodeString(213, 4246, 3);
        public static string LoadString214() => StringCache[214] ?? DecodeString(214, 4249, 3);
        public static string LoadString215() => StringCache[215] ?? DecodeString(215, 4252, 3);
        public static string LoadString216() => StringCache[216] ?? DecodeString(216, 4255, 9);
        public static string LoadString217() => StringCache[217] ?? DecodeString(217, 4264, 9);
        public static string LoadString218() => StringCache[218] ?? DecodeString(218, 4273, 9);
        public static string LoadString219() => StringCache[219] ?? DecodeString(219, 4282, 9);
        /// <summary>
        /// Eight 6-byte spans run from slot 220 to slot 227, starting at 4291, 4297, 4303, 4309,
        /// 4315, 4321, 4327 and 4333. Slot 228 starts at 4333 + 6 = 4339.
        /// </summary>
        public static string LoadString220() => StringCache[220] ?? DecodeString(220, 4291, 6);
        public static string LoadString221() => StringCache[221] ?? DecodeString(221, 4297, 6);
        public static string LoadString222() => StringCache[222] ?? DecodeString(222, 4303, 6);
        public static string LoadString223() => StringCache[223] ?? DecodeString(223, 4309, 6);
        public static string LoadString224() => StringCache[224] ?? DecodeString(224, 4315, 6);
        public static string LoadString225() => StringCache[225] ?? DecodeString(225, 4321, 6);
        public static string LoadString226() => StringCache[226] ?? DecodeString(226, 4327, 6);
        public static string LoadString227() => StringCache[227] ?? DecodeString(227, 4333, 6);
        /// <summary>
        /// Three 8-byte spans at 4339, 4347 and 4355, then five 7-byte spans at 4363, 4370, 4377,
        /// 4384 and 4391.
        /// </summary>
        public static string LoadString228() => StringCache[228] ?? DecodeString(228, 4339, 8);
        public static string LoadString229() => StringCache[229] ?? DecodeString(229, 4347, 8);
        public static string LoadString230() => StringCache[230] ?? DecodeString(230, 4355, 8);
        public static string LoadString231() => StringCache[231] ?? DecodeString(231, 4363, 7);
        public static string LoadString232() => StringCache[232] ?? DecodeString(232, 4370, 7);
        public static string LoadString233() => StringCache[233] ?? DecodeString(233, 4377, 7);
        public static string LoadString234() => StringCache[234] ?? DecodeString(234, 4384, 7);
        public static string LoadString235() => StringCache[235] ?? DecodeString(235, 4391, 7);
        /// <summary>
        /// Five 10-byte spans at 4398, 4408, 4418, 4428 and 4438; slot 241 begins at 4448.
        /// </summary>
        public static string LoadString236() => StringCache[236] ?? DecodeString(236, 4398, 10);
        public static string LoadString237() => StringCache[237] ?? DecodeString(237, 4408, 10);
        public static string LoadString238() => StringCache[238] ?? DecodeString(238, 4418, 10);
        public static string LoadString239() => StringCache[239] ?? DecodeString(239, 4428, 10);
        public static string LoadString240() => StringCache[240] ?? DecodeString(240, 4438, 10);
        /// <summary>
        /// The 13-byte spans for slots 241 to 245 start at 4448 and step by 13 up to 4500, so slot
        /// 246 begins at 4513.
        /// </summary>
        public static string LoadString241() => StringCache[241] ?? DecodeString(241, 4448, 13);
        public static string LoadString242() => StringCache[242] ?? DecodeString(242, 4461, 13);
        public static string LoadString243() => StringCache[243] ?? DecodeString(243, 4474, 13);
        public static string LoadString244() => StringCache[244] ?? DecodeString(244, 4487, 13);
        public static string LoadString245() => StringCache[245] ?? DecodeString(245, 4500, 13);
        /// <summary>
        /// Slots 246 to 250 take 12 bytes each, starting at 4513; 4513 + 5 × 12 = 4573 is where
        /// slot 251 starts.
        /// </summary>
        public static string LoadString246() => StringCache[246] ?? DecodeString(246, 4513, 12);
        public static string LoadString247() => StringCache[247] ?? DecodeString(247, 4525, 12);
        public static string LoadString248() => StringCache[248] ?? DecodeString(248, 4537, 12);
        public static string LoadString249() => StringCache[249] ?? DecodeString(249, 4549, 12);
        public static string LoadString250() => StringCache[250] ?? DecodeString(250, 4561, 12);
        /// <summary>
        /// Three 17-byte spans at 4573, 4590 and 4607, ending where slot 254 starts at 4624.
        /// </summary>
        public static string LoadString251() => StringCache[251] ?? DecodeString(251, 4573, 17);
        public static string LoadString252() => StringCache[252] ?? DecodeString(252, 4590, 17);
        public static string LoadString253() => StringCache[253] ?? DecodeString(253, 4607, 17);
        /// <summary>
        /// Five 15-byte spans from 4624 through 4684; 4684 + 15 = 4699 is the start of slot 259.
        /// </summary>
        public static string LoadString254() => StringCache[254] ?? DecodeString(254, 4624, 15);
        public static string LoadString255() => StringCache[255] ?? DecodeString(255, 4639, 15);
        public static string LoadString256() => StringCache[256] ?? DecodeString(256, 4654, 15);
        public static string LoadString257() => StringCache[257] ?? DecodeString(257, 4669, 15);
        public static string LoadString258() => StringCache[258] ?? DecodeString(258, 4684, 15);
        public static string LoadString259() => StringCache[259] ?? DecodeString(259, 4699, 11);
        public static string LoadString260() => StringCache[260] ?? DecodeString(260, 4710, 14);
        public static string LoadString261() => StringCache[261] ?? DecodeString(261, 4724, 14);
        /// <summary>
        /// Slot 262 takes 18 bytes from 4738 and slot 263 takes 19 from 4756, so slot 264 starts at
        /// 4775.
        /// </summary>
        public static string LoadString262() => StringCache[262] ?? DecodeString(262, 4738, 18);
        public static string LoadString263() => StringCache[263] ?? DecodeString(263, 4756, 19);
        public static string LoadString264() => StringCache[264] ?? DecodeString(264, 4775, 16);
        public static string LoadString265() => StringCache[265] ?? DecodeString(265, 4791, 16);
        public static string LoadString266() => StringCache[266] ?? DecodeString(266, 4807, 11);
        public static string LoadString267() => StringCache[267] ?? DecodeString(267, 4818, 12);
        /// <summary>
        /// 33 bytes from 4830 end at 4862; slot 269 starts at 4863.
        /// </summary>
        public static string LoadString268() => StringCache[268] ?? DecodeString(268, 4830, 33);
        public static string LoadString269() => StringCache[269] ?? DecodeString(269, 4863, 12);
        /// <summary>
        /// 4875 + 27 = 4902, the start of slot 271.
        /// </summary>
        public static string LoadString270() => StringCache[270] ?? DecodeString(270, 4875, 27);
        public static string LoadString271() => StringCache[271] ?? DecodeString(271, 4902, 21);
        public static string LoadString272() => StringCache[272] ?? DecodeString(272, 4923, 5);
        public static string LoadString273() => StringCache[273] ?? DecodeString(273, 4928, 27);
        public static string LoadString274() => StringCache[274] ?? DecodeString(274, 4955, 6);
        public static string LoadString275() => StringCache[275] ?? DecodeString(275, 4961, 27);
        public static string LoadString276() => StringCache[276] ?? DecodeString(276, 4988, 3);
        public static string LoadString277() => StringCache[277] ?? DecodeString(277, 4991, 5);
        /// <summary>
        /// A 1-byte span at 4996, followed by a 2-byte span at 4997; slot 280 starts at 4999.
        /// </summary>
        public static string LoadString278() => StringCache[278] ?? DecodeString(278, 4996, 1);
        public static string LoadString279() => StringCache[279] ?? DecodeString(279, 4997, 2);
        public static string LoadString280() => StringCache[280] ?? DecodeString(280, 4999, 6);
        public static string LoadString281() => StringCache[281] ?? DecodeString(281, 5005, 8);
        public static string LoadString282() => StringCache[282] ?? DecodeString(282, 5013, 12);
        /// <summary>
        /// Slot 283 is 12 bytes from 5025, so slot 284 starts at 5037.
        /// </summary>
        public static string LoadString283() => StringCache[283] ?? DecodeString(283, 5025, 12);
        public static string LoadString284() => StringCache[284] ?? DecodeString(284, 5037, 18);
        public static string LoadString285() => StringCache[285] ?? DecodeString(285, 5055, 14);
        public static string LoadString286() => StringCache[286] ?? DecodeString(286, 5069, 14);
        public static string LoadString287() => StringCache[287] ?? DecodeString(287, 5083, 14);
        public static string LoadString288() => StringCache[288] ?? DecodeString(288, 5097, 21);
        public static string LoadString289() => StringCache[289] ?? DecodeString(289, 5118, 11);
        public static string LoadString290() => StringCache[290] ?? DecodeString(290, 5129, 8);
        public static string LoadString291() => StringCache[291] ?? DecodeString(291, 5137, 6);
        public static string LoadString292() => StringCache[292] ?? DecodeString(292, 5143, 10);
        public static string LoadString293() => StringCache[293] ?? DecodeString(293, 5153, 11);
        /// <summary>
        /// A 1-byte span at 5164. The 36-byte span of slot 295 follows at 5165 and ends at 5200.
        /// </summary>
        public static string LoadString294() => StringCache[294] ?? DecodeString(294, 5164, 1);
        public static string LoadString295() => StringCache[295] ?? DecodeString(295, 5165, 36);
        public static string LoadString296() => StringCache[296] ?? DecodeString(296, 5201, 13);
        /// <summary>
        /// 5214 + 22 = 5236, the start of slot 298.
        /// </summary>
        public static string LoadString297() => StringCache[297] ?? DecodeString(297, 5214, 22);
        public static string LoadString298() => StringCache[298] ?? DecodeString(298, 5236, 4);
        public static string LoadString299() => StringCache[299] ?? DecodeString(299, 5240, 5);
        public static string LoadString300() => StringCache[300] ?? DecodeString(300, 5245, 9);
        public static string LoadString301() => StringCache[301] ?? DecodeString(301, 5254, 9);
        /// <summary>
        /// From here, 36-byte spans alternate with short ones: 5263 + 36 = 5299, then 6 bytes to
        /// 5305, 5 to 5310, 36 to 5346, 6 to 5352, 36 to 5388, 6 to 5394 and 36 to 5430.
        /// </summary>
        public static string LoadString302() => StringCache[302] ?? DecodeString(302, 5263, 36);
        public static string LoadString303() => StringCache[303] ?? DecodeString(303, 5299, 6);
        public static string LoadString304() => StringCache[304] ?? DecodeString(304, 5305, 5);
        public static string LoadString305() => StringCache[305] ?? DecodeString(305, 5310, 36);
        public static string LoadString306() => StringCache[306] ?? DecodeString(306, 5346, 6);
        public static string LoadString307() => StringCache[307] ?? DecodeString(307, 5352, 36);
        public static string LoadString308() => StringCache[308] ?? DecodeString(308, 5388, 6);
        public static string LoadString309() => StringCache[309] ?? DecodeString(309, 5394, 36);
        /// <summary>
        /// Three 11-byte spans at 5430, 5441 and 5452, then three 8-byte spans at 5463, 5471 and
        /// 5479.
        /// </summary>
        public static string LoadString310() => StringCache[310] ?? DecodeString(310, 5430, 11);
        public static string LoadString311() => StringCache[311] ?? DecodeString(311, 5441, 11);
        public static string LoadString312() => StringCache[312] ?? DecodeString(312, 5452, 11);
        public static string LoadString313() => StringCache[313] ?? DecodeString(313, 5463, 8);
        public static string LoadString314() => StringCache[314] ?? DecodeString(314, 5471, 8);
        public static string LoadString315() => StringCache[315] ?? DecodeString(315, 5479, 8);
        public static string LoadString316() => StringCache[316] ?? DecodeString(316, 5487, 9);
        public static string LoadString317() => StringCache[317] ?? DecodeString(317, 5496, 9);
        /// <summary>
        /// Three 13-byte spans starting at 5505, then four 10-byte spans starting at 5544; slot 325
        /// starts at 5574 + 10 = 5584.
        /// </summary>
        public static string LoadString318() => StringCache[318] ?? DecodeString(318, 5505, 13);
        public static string LoadString319() => StringCache[319] ?? DecodeString(319, 5518, 13);
        public static string LoadString320() => StringCache[320] ?? DecodeString(320, 5531, 13);
        public static string LoadString321() => StringCache[321] ?? DecodeString(321, 5544, 10);
        public static string LoadString322() => StringCache[322] ?? DecodeString(322, 5554, 10);
        public static string LoadString323() => StringCache[323] ?? DecodeString(323, 5564, 10);
        public static string LoadString324() => StringCache[324] ?? DecodeString(324, 5574, 10);
        public static string LoadString325() => StringCache[325] ?? DecodeString(325, 5584, 7);
        public static string LoadString326() => StringCache[326] ?? DecodeString(326, 5591, 5);
        public static string LoadString327() => StringCache[327] ?? DecodeString(327, 5596, 12);
        public static string LoadString328() => StringCache[328] ?? DecodeString(328, 5608, 12);
        public static string LoadString329() => StringCache[329] ?? DecodeString(329, 5620, 6);
        public static string LoadString330() => StringCache[330] ?? DecodeString(330, 5626, 6);
        /// <summary>
        /// Slot 331 takes 17 bytes from 5632 and slot 332 takes 18 from 5649, which puts slot 333
        /// at 5667.
        /// </summary>
        public static string LoadString331() => StringCache[331] ?? DecodeString(331, 5632, 17);
        public static string LoadString332() => StringCache[332] ?? DecodeString(332, 5649, 18);
        public static string LoadString333() => StringCache[333] ?? DecodeString(333, 5667, 12);
        public static string LoadString334() => StringCache[334] ?? DecodeString(334, 5679, 7);
        public static string LoadString335() => StringCache[335] ?? DecodeString(335, 5686, 18);
        public static string LoadString336() => StringCache[336] ?? DecodeString(336, 5704, 7);
        public static string LoadString337() => StringCache[337] ?? DecodeString(337, 5711, 4);
        public static string LoadString338() => StringCache[338] ?? DecodeString(338, 5715, 8);
        public static string LoadString339() => StringCache[339] ?? DecodeString(339, 5723, 12);
        /// <summary>
        /// 5735 + 24 = 5759, the start of slot 341.
        /// </summary>
        public static string LoadString340() => StringCache[340] ?? DecodeString(340, 5735, 24);
        public static string LoadString341() => StringCache[341] ?? DecodeString(341, 5759, 6);
        public static string LoadString342() => StringCache[342] ?? DecodeString(342, 5765, 15);
        public static string LoadString343() => StringCache[343] ?? DecodeString(343, 5780, 22);
        /// <summary>
        /// Four 6-byte spans at 5802, 5808, 5814 and 5820; slot 348 follows at 5826.
        /// </summary>
        public static string LoadString344() => StringCache[344] ?? DecodeString(344, 5802, 6);
        public static string LoadString345() => StringCache[345] ?? DecodeString(345, 5808, 6);
        public static string LoadString346() => StringCache[346] ?? DecodeString(346, 5814, 6);
        public static string LoadString347() => StringCache[347] ?? DecodeString(347, 5820, 6);
        public static string LoadString348() => StringCache[348] ?? DecodeString(348, 5826, 12);
        /// <summary>
        /// 5838 + 8 = 5846, the start of slot 350.
        /// </summary>
        public static string LoadString349() => StringCache[349] ?? DecodeString(349, 5838, 8);
        public static string LoadString350() => StringCache[350] ?? DecodeString(350, 5846, 9);
        public static string LoadString351() => StringCache[351] ?? DecodeString(351, 5855, 12);
        public static string LoadString352() => StringCache[352] ?? DecodeString(352, 5867, 6);
        public static string LoadString353() => StringCache[353] ?? DecodeString(353, 5873, 6);
        /// <summary>
        /// Slot 354 reads 37 bytes from 5879, so slot 355 starts at 5916.
        /// </summary>
        public static string LoadString354() => StringCache[354] ?? DecodeString(354, 5879, 37);
        public static string LoadString355() => StringCache[355] ?? DecodeString(355, 5916, 6);
        public static string LoadString356() => StringCache[356] ?? DecodeString(356, 5922, 12);
        public static string LoadString357() => StringCache[357] ?? DecodeString(357, 5934, 11);
        public static string LoadString358() => StringCache[358] ?? DecodeString(358, 5945, 8);
        /// <summary>
        /// 5953 + 24 = 5977, the start of slot 360.
        /// </summary>
        public static string LoadString359() => StringCache[359] ?? DecodeString(359, 5953, 24);
        public static string LoadString360() => StringCache[360] ?? DecodeString(360, 5977, 5);
        public static string LoadString361() => StringCache[361] ?? DecodeString(361, 5982, 5);
        public static string LoadString362() => StringCache[362] ?? DecodeString(362, 5987, 4);
        public static string LoadString363() => StringCache[363] ?? DecodeString(363, 5991, 7);
        public static string LoadString364() => StringCache[364] ?? DecodeString(364, 5998, 7);
        public static string LoadString365() => StringCache[365] ?? DecodeString(365, 6005, 24);
        /// <summary>
        /// Slot 366 is 14 bytes from 6029; slot 367 starts at 6043.
        /// </summary>
        public static string LoadString366() => StringCache[366] ?? DecodeString(366, 6029, 14);
        public static string LoadString367() => StringCache[367] ?? DecodeString(367, 6043, 21);
        public static string LoadString368() => StringCache[368] ?? DecodeString(368, 6064, 16);
        public static string LoadString369() => StringCache[369] ?? DecodeString(369, 6080, 37);
        /// <summary>
        /// Slots 370 to 372 are long spans of 73, 66 and 72 bytes: 6117 + 73 = 6190, 6190 + 66 =
        /// 6256, and 6256 + 72 = 6328.
        /// </summary>
        public static string LoadString370() => StringCache[370] ?? DecodeString(370, 6117, 73);
        public static string LoadString371() => StringCache[371] ?? DecodeString(371, 6190, 66);
        public static string LoadString372() => StringCache[372] ?? DecodeString(372, 6256, 72);
        /// <summary>
        /// One byte at 6328; slot 374 starts at 6329 and covers 42 bytes.
        /// </summary>
        public static string LoadString373() => StringCache[373] ?? DecodeString(373, 6328, 1);
        public static string LoadString374() => StringCache[374] ?? DecodeString(374, 6329, 42);
        public static string LoadString375() => StringCache[375] ?? DecodeString(375, 6371, 33);
        public static string LoadString376() => StringCache[376] ?? DecodeString(376, 6404, 15);
        /// <summary>
        /// 76 bytes from 6419, then, on the next line, 79 bytes from 6495; slot 379 starts at 6495
        /// + 79 = 6574.
        /// </summary>
        public static string LoadString377() => StringCache[377] ?? DecodeString(377, 6419, 76);
        public static string LoadString378() => StringCache[378] ?? DecodeString(378, 6495, 79);
        public static string LoadString379() => StringCache[379] ?? DecodeString(379, 6574, 15);
        /// <summary>
        /// Slot 380 takes 66 bytes from 6589, ending before 6655, where slot 381 starts.
        /// </summary>
        public static string LoadString380() => StringCache[380] ?? DecodeString(380, 6589, 66);
        public static string LoadString381() => StringCache[381] ?? DecodeString(381, 6655, 5);
        public static string LoadString382() => StringCache[382] ?? DecodeString(382, 6660, 6);
        public static string LoadString383() => StringCache[383] ?? DecodeString(383, 6666, 10);
        /// <summary>
        /// 6676 + 36 = 6712, the start of slot 385.
        /// </summary>
        public static string LoadString384() => StringCache[384] ?? DecodeString(384, 6676, 36);
        public static string LoadString385() => StringCache[385] ?? DecodeString(385, 6712, 30);
        public static string LoadString386() => StringCache[386] ?? DecodeString(386, 6742, 21);
        public static string LoadString387() => StringCache[387] ?? DecodeString(387, 6763, 13);
        /// <summary>
        /// 39 bytes from 6776 and then 40 bytes from 6815; slot 390 begins at 6855.
        /// </summary>
        public static string LoadString388() => StringCache[388] ?? DecodeString(388, 6776, 39);
        public static string LoadString389() => StringCache[389] ?? DecodeString(389, 6815, 40);
        /// <summary>
        /// Slot 390 reads 49 bytes from 6855, so slot 391 starts at 6904.
        /// </summary>
        public static string LoadString390() => StringCache[390] ?? DecodeString(390, 6855, 49);
        public static string LoadString391() => StringCache[391] ?? DecodeString(391, 6904, 39);
        public static string LoadString392() => StringCache[392] ?? DecodeString(392, 6943, 45);
        public static string LoadString393() => StringCache[393] ?? DecodeString(393, 6988, 24);
        public static string LoadString394() => StringCache[394] ?? DecodeString(394, 7012, 14);
        public static string LoadString395() => StringCache[395] ?? DecodeString(395, 7026, 27);
        public static string LoadString396() => StringCache[396] ?? DecodeString(396, 7053, 45);
        /// <summary>
        /// 7098 + 51 = 7149, the start of slot 398.
        /// </summary>
        public static string LoadString397() => StringCache[397] ?? DecodeString(397, 7098, 51);
        public static string LoadString398() => StringCache[398] ?? DecodeString(398, 7149, 6);
        public static string LoadString399() => StringCache[399] ?? DecodeString(399, 7155, 4);
        /// <summary>
        /// Slot 400 takes 72 bytes from 7159; slot 401 starts at 7231.
        /// </summary>
        public static string LoadString400() => StringCache[400] ?? DecodeString(400, 7159, 72);
        public static string LoadString401() => StringCache[401] ?? DecodeString(401, 7231, 10);
        public static string LoadString402() => StringCache[402] ?? DecodeString(402, 7241, 21);
        public static string LoadString403() => StringCache[403] ?? DecodeString(403, 7262, 13);
        public static string LoadString404() => StringCache[404] ?? DecodeString(404, 7275, 8);
        public static string LoadString405() => StringCache[405] ?? DecodeString(405, 7283, 11);
        public static string LoadString406() => StringCache[406] ?? DecodeString(406, 7294, 24);
        public static string LoadString407() => StringCache[407] ?? DecodeString(407, 7318, 24);
        public static string LoadString408() => StringCache[408] ?? DecodeString(408, 7342, 12);
        public static string LoadString409() => StringCache[409] ?? DecodeString(409, 7354, 10);
        /// <summary>
        /// 7364 + 30 = 7394, the start of slot 411.
        /// </summary>
        public static string LoadString410() => StringCache[410] ?? DecodeString(410, 7364, 30);
        public static string LoadString411() => StringCache[411] ?? DecodeString(411, 7394, 6);
        public static string LoadString412() => StringCache[412] ?? DecodeString(412, 7400, 6);
        /// <summary>
        /// Three 14-byte spans at 7406, 7420 and 7434; slot 416 begins at 7448.
        /// </summary>
        public static string LoadString413() => StringCache[413] ?? DecodeString(413, 7406, 14);
        public static string LoadString414() => StringCache[414] ?? DecodeString(414, 7420, 14);
        public static string LoadString415() => StringCache[415] ?? DecodeString(415, 7434, 14);
        public static string LoadString416() => StringCache[416] ?? DecodeString(416, 7448, 20);
        public static string LoadString417() => StringCache[417] ?? DecodeString(417, 7468, 17);
        public static string LoadString418() => StringCache[418] ?? DecodeString(418, 7485, 5);
        public static string LoadString419() => StringCache[419] ?? DecodeString(419, 7490, 11);
        public static string LoadString420() => StringCache[420] ?? DecodeString(420, 7501, 3);
        /// <summary>
        /// Five 4-byte spans at 7504, 7508, 7512, 7516 and 7520, ending at 7523; slot 426 starts at
        /// 7524.
        /// </summary>
        public static string LoadString421() => StringCache[421] ?? DecodeString(421, 7504, 4);
        public static string LoadString422() => StringCache[422] ?? DecodeString(422, 7508, 4);
        public static string LoadString423() => StringCache[423] ?? DecodeString(423, 7512, 4);
        public static string LoadString424() => StringCache[424] ?? DecodeString(424, 7516, 4);
        public static string LoadString425() => StringCache[425] ?? DecodeString(425, 7520, 4);
        public static string LoadString426() => StringCache[426] ?? DecodeString(426, 7524, 7);
        public static string LoadString427() => StringCache[427] ?? DecodeString(427, 7531, 7);
        public static string LoadString428() => StringCache[428] ?? DecodeString(428, 7538, 8);
        public static string LoadString429() => StringCache[429] ?? DecodeString(429, 7546, 13);
        public static string LoadString430() => StringCache[430] ?? DecodeString(430, 7559, 12);
        public static string LoadString431() => StringCache[431] ?? DecodeString(431, 7571, 16);
        public static string LoadString432() => StringCache[432] ?? DecodeString(432, 7587, 15);
        public static string LoadString433() => StringCache[433] ?? DecodeString(433, 7602, 4);
        public static string LoadString434() => StringCache[434] ?? DecodeString(434, 7606, 8);
        /// <summary>
        /// Slot 435 reads 30 bytes from 7614, so slot 436 starts at 7644.
        /// </summary>
        public static string LoadString435() => StringCache[435] ?? DecodeString(435, 7614, 30);
        public static string LoadString436() => StringCache[436] ?? DecodeString(436, 7644, 10);
        public static string LoadString437() => StringCache[437] ?? DecodeString(437, 7654, 11);
        /// <summary>
        /// The largest span in the table: 387 bytes from 7665. Slot 439 starts at 7665 + 387 =
        /// 8052. This string has at most 387 characters, fewer if it holds multi-byte characters.
        /// </summary>
        public static string LoadString438() => StringCache[438] ?? DecodeString(438, 7665, 387);
        public static string LoadString439() => StringCache[439] ?? DecodeString(439, 8052, 4);
        public static string LoadString440() => StringCache[440] ?? DecodeString(440, 8056, 15);
        public static string LoadString441() => StringCache[441] ?? DecodeString(441, 8071, 33);
        /// <summary>
        /// Slot 442 is 66 bytes from 8104; slot 443 starts at 8170.
        /// </summary>
        public static string LoadString442() => StringCache[442] ?? DecodeString(442, 8104, 66);
        public static string LoadString443() => StringCache[443] ?? DecodeString(443, 8170, 4);
        public static string LoadString444() => StringCache[444] ?? DecodeString(444, 8174, 4);
        public static string LoadString445() => StringCache[445] ?? DecodeString(445, 8178, 13);
        /// <summary>
        /// 8191 + 15 = 8206, the start of slot 447.
        /// </summary>
        public static string LoadString446() => StringCache[446] ?? DecodeString(446, 8191, 15);
        public static string LoadString447() => StringCache[447] ?? DecodeString(447, 8206, 7);
        public static string LoadString448() => StringCache[448] ?? DecodeString(448, 8213, 9);
        public static string LoadString449() => StringCache[449] ?? DecodeString(449, 8222, 18);
        /// <summary>
        /// A 2-byte span at 8240; slot 451 starts at 8242.
        /// </summary>
        public static string LoadString450() => StringCache[450] ?? DecodeString(450, 8240, 2);
        /// <summary>
        /// Slot 451 reads 27 bytes from 8242, so slot 452 starts at 8269.
        /// </summary>
        public static string LoadString451() => StringCache[451] ?? DecodeString(451, 8242, 27);
        public static string LoadString452() => StringCache[452] ?? DecodeString(452, 8269, 6);
        public static string LoadString453() => StringCache[453] ?? DecodeString(453, 8275, 5);
        public static string LoadString454() => StringCache[454] ?? DecodeString(454, 8280, 7);
        public static string LoadString455() => StringCache[455] ?? DecodeString(455, 8287, 6);
        /// <summary>
        /// 21 bytes from 8293, then 22 bytes from 8314; slot 458 starts at 8336.
        /// </summary>
        public static string LoadString456() => StringCache[456] ?? DecodeString(456, 8293, 21);
        public static string LoadString457() => StringCache[457] ?? DecodeString(457, 8314, 22);
        public static string LoadString458() => StringCache[458] ?? DecodeString(458, 8336, 6);
        /// <summary>
        /// 8342 + 39 = 8381, the start of slot 460.
        /// </summary>
        public static string LoadString459() => StringCache[459] ?? DecodeString(459, 8342, 39);
        public static string LoadString460() => StringCache[460] ?? DecodeString(460, 8381, 5);
        public static string LoadString461() => StringCache[461] ?? DecodeString(461, 8386, 16);
        public static string LoadString462() => StringCache[462] ?? DecodeString(462, 8402, 4);
        /// <summary>
        /// Slot 463 reads 23 bytes from 8406; 8406 + 23 = 8429 is the start of the last entry.
        /// </summary>
        public static string LoadString463() => StringCache[463] ?? DecodeString(463, 8406, 23);
        /// <summary>
        /// Last entry: slot 464, the final index of the 465-slot cache. It reads 2 bytes from 8429,
        /// ending at 8430, so the table needs at least 8431 bytes. A new entry would need slot 465,
        /// a larger cache, and bytes masked for their own positions placed after the last byte read
        /// here, with the start offset set to match.
        /// </summary>
        public static string LoadString464() => StringCache[464] ?? DecodeString(464, 8429, 2);

        /// <summary>
        /// Runs once, before the first access to any static member, which is what lets every
        /// accessor assume both arrays exist and the bytes are already unmasked. Because the class
        /// declares an explicit static constructor, the runtime initializes it at first use rather
        /// than at an earlier point it chooses. If this constructor throws, every later use of the
        /// class throws TypeInitializationException.
        /// </summary>
        static ResourceStrings()
        {
            // 465 slots, one for each accessor from LoadString0 to LoadString464. An accessor
            // whose slot number was 465 or higher would throw IndexOutOfRangeException. All slots
            // start out null, which the accessors read as not yet decoded.
            StringCache = new string[465];
            // Masked table: each stored byte is a UTF-8 byte XORed with a mask derived from its
            // own position, which the loop below removes. The accessors' offsets index straight
            // into this array.
            EncodedBytes = new byte[]{
                209,208,136,202,207,193,207,200,206,198,196,129,155,135,223,149,199,155,197,196,
                197,196,156,208,215,192,195,208,209,210,148,136,170,240,184,244,174,242,241,246,
                249,163,240,224,242,239,164,184,186,224,168,228,190,226,225,230,233,179,245,255,
                245,248,240,240,152,187,137,157,134,207,209,205,153,211,157,205,198,142,138,150,
                142,154,148,149,186,150,142,152,145,135,159,131,143,215,201,213,177,250,181,229,
                238,170,162,174,173,167,165,179,148,162,165,161,163,251,229,249,165,237,161,241,
                242,189,191,165,191,180,177,245,23,11,83,26,83,3,12,69,67,80,109,68,66,78,69,97,
                79,73,89,77,87,80,82,29,15,19,75,5,75,27,20,89,107,101,111,124,111,104,105,126,
                34,62,32,122,51,122,40,37,126,126,126,120,107,115,104,81,115,125,119,100,119,112,
                113,53,87,75,19,95,19,67,76,26,3,17,14,8,8,0,23,69,71,91,3,78,3,83,92,14,17,22,
                30,20,5,87,73,85,49,115,53,105,51,50,55,54,98,42,36,97,123,103,63,117,39,119,120,
                55,63,50,57,125,111,115,43,96,43,123,116,49,223,217,201,221,199,192,194,141,159,
                131,219,147,219,139,132,192,214,222,213,220,208,203,207,157,143,147,203,130,203,
                151,201,200,241,240,168,253,225,255,229,238,162,190,160,250,182,250,168,165,247,
                254,235,234,255,248,249,189,175,179,235,160,235,187,180,229,143,153,139,140,128,
                155,204,208,194,152,210,156,202,199,151,145,155,156,157,217,195,223,135,206,143,
                211,141,140,141,140,212,148,166,167,167,190,171,171,236,240,226,184,240,188,234,
                231,169,160,169,168,185,190,187,255,225,253,169,226,173,241,171,170,175,174,10,
                64,77,80,14,18,12,86,18,94,0,92,91,92,95,5,81,94,65,25,3,31,71,13,79,31,16,71,87,
                91,65,80,42,54,40,114,63,114,44,112,127,120,123,33,118,117,107,111,127,120,108,
                57,35,63,103,45,111,63,48,97,100,120,126,112,9,31,33,13,78,82,76,22,83,30,76,65,
                21,4,1,11,31,50,28,89,67,95,7,79,15,95,80,24,2,18,25,60,46,107,117,105,53,124,49,
                97,98,51,33,38,35,14,32,101,103,123,35,109,35,115,124,45,32,60,58,52,53,35,4,52,222,
                195,136,148,142,212,153,208,142,131,196,200,212,211,221,133,135,155,195,143,195,147,
                156,222,211,221,226,212,210,216,148,136,170,240,191,244,162,175,239,236,236,214,238,
                229,233,167,185,165,225,163,229,181,190,237,249,235,251,224,249,254,248,183,169,181,
                145,210,149,197,206,131,133,142,135,141,147,132,198,218,196,158,203,203,133,213,222,
                143,142,152,132,154,149,134,166,150,128,157,234,246,232,178,255,254,177,225,226,179,
                178,164,176,174,161,178,136,190,185,189,167,255,225,253,169,226,226,172,250,247,164,
                167,79,93,65,76,89,104,73,67,71,81,65,85,79,72,74,5,7,27,67,8,13,66,16,29,66,95,81,
                72,83,69,103,86,120,98,120,125,46,50,44,118,51,55,125,45,38,112,101,119,116,114,
                118,126,62,34,60,102,35,38,109,49,107,106,111,110,74,10,4,5,1,24,9,9,66,94,64,26,
                86,26,72,69,23,30,11,10,31,24,25,93,79,83,11,64,11,91,84,16,46,34,60,32,32,40,9,
                53,50,42,50,56,102,122,100,62,104,38,116,121,51,62,63,53,59,61,53,18,57,51,49,117,
                151,139,211,154,211,131,140,203,208,198,197,242,197,194,202,192,246,210,213,208,
                202,159,129,157,201,135,205,157,150,196,213,195,239,239,203,230,234,234,172,176,
                162,248,181,252,166,250,249,254,225,187,232,248,234,247,239,189,175,179,235,161,
                235,187,180,251,139,134,141,201,211,207,151,220,159,195,157,156,157,156,196,181,
                147,152,140,140,140,154,220,192,210,136,192,140,214,138,137,142,177,235,132,168,
                160,168,185,172,165,166,179,225,251,231,191,245,167,251,165,164,165,164,252,148,
                188,167,181,163,183,180,160,188,69,69,91,9,19,15,87,29,95,3,93,92,93,92,4,117,85,
                87,65,94,81,81,28,0,18,72,0,76,22,74,73,78,113,43,88,123,107,124,105,99,118,98,
                116,104,105,105,36,56,58,96,40,100,62,98,97,102,105,51,93,126,96,114,121,112,4,31,
                72,84,78,20,92,16,66,30,29,26,29,71,39,10,8,21,29,11,13,95,65,93,9,67,13,81,11,10,
                15,14,106,24,43,59,43,42,34,14,45,49,46,36,52,52,100,120,122,32,104,36,126,34,33,
                38,41,115,3,50,36,50,49,59,235,216,216,204,205,219,254,204,214,202,207,129,155,
                135,223,149,199,155,197,196,197,196,156,254,218,193,223,220,215,242,218,212,232,
                231,237,237,174,178,172,246,178,254,172,161,197,239,246,234,247,250,219,246,242,
                240,238,189,175,179,235,160,235,187,180,214,130,153,135,132,143,187,131,129,135,
                145,129,143,133,130,196,216,218,128,202,132,210,223,191,149,128,156,157,144,165,
                152,146,129,164,174,187,186,238,242,236,182,241,190,224,188,187,188,191,229,153,
                180,182,173,187,177,168,158,189,161,190,180,164,164,244,232,10,80,24,84,14,82,81,
                86,89,3,77,68,85,84,69,66,95,27,5,25,69,15,65,17,18,67,85,67,85,82,90,65,42,54,40,
                114,63,114,32,45,113,96,101,111,99,78,96,37,39,59,99,43,99,63,97,96,105,104,48,
                97,119,99,124,53,87,75,19,89,19,67,76,30,1,17,9,17,18,71,89,69,1,74,5,89,3,2,7,6,
                82,3,17,5,30,87,73,85,49,123,53,101,110,60,47,63,43,51,52,97,123,103,63,116,39,
                119,120,43,59,61,41,52,62,39,112,108,118,44,102,40,138,214,213,210,213,143,220,
                204,214,203,128,156,134,220,148,216,150,155,217,204,202,215,211,207,219,201,213,
                213,150,138,148,206,187,246,164,169,227,234,255,254,227,228,229,161,187,167,255,
                183,231,187,229,228,229,228,188,233,253,227,249,242,182,170,180,238,218,150,196,
                201,157,155,141,138,135,195,221,193,157,214,153,201,218,150,157,138,141,158,155,
                152,210,206,208,138,196,138,216,213,186,174,186,170,171,161,184,237,255,227,187,
                242,187,231,185,184,161,160,248,173,177,175,181,190,242,238,240,170,230,170,248,
                245,89,95,73,78,75,15,17,13,89,18,93,13,6,74,65,86,73,90,95,92,30,2,28,70,0,78,28,
                17,70,82,70,86,111,101,124,41,51,47,119,62,127,47,32,96,115,115,108,106,104,114,
                98,124,122,63,33,61,105,39,109,49,107,106,111,110,74,27,9,29,6,79,81,77,25,83,29,
                77,70,6,17,17,18,20,10,16,4,26,24,93,79,83,11,64,11,87,9,8,49,48,104,57,47,59,36,
                109,127,99,59,113,59,107,100,49,50,46,53,59,48,62,53,49,2,50,36,57,118,106,116,46,
                155,214,132,137,207,193,197,192,195,215,197,197,134,154,132,222,136,198,148,153,
                223,209,213,208,211,199,217,222,216,151,137,149,241,184,245,165,174,225,237,224,
                231,163,189,161,253,179,249,169,186,248,237,234,234,240,241,189,175,179,235,164,
                235,183,233,232,145,144,200,153,143,155,132,205,223,195,155,209,155,203,196,139,
                155,150,157,217,195,223,135,204,143,211,141,140,141,140,212,155,171,166,173,233,
                243,239,183,253,191,239,224,181,191,183,161,229,231,251,163,232,163,243,252,185,
                183,181,177,164,186,163,244,232,10,80,26,84,2,15,65,68,76,3,29,1,93,20,89,9,26,86,
                89,65,30,2,28,70,6,78,16,76,75,76,79,21,122,121,103,121,107,125,120,100,103,112,
                32,60,38,124,52,120,58,102,101,98,101,63,113,114,118,118,124,98,54,42,52,110,90,
                22,68,73,11,1,25,0,17,67,93,65,29,86,25,69,7,6,3,89,3,4,7,93,24,0,31,31,4,7,23,85,
                119,107,51,121,51,99,108,36,38,99,125,97,61,118,57,105,122,41,61,42,43,51,40,125,
                111,115,43,99,43,119,41,40,209,208,136,195,221,192,194,223,210,192,128,156,134,
                220,148,216,150,155,209,221,158,130,156,198,131,206,156,145,211,197,198,218,248,
                171,181,169,245,189,241,173,255,254,251,250,166,228,235,225,255,187,165,185,229,
                175,225,177,178,254,245,226,229,246,243,240,202,214,200,146,223,146,204,144,159,
                152,155,193,140,148,139,139,136,139,155,217,195,223,135,205,143,223,208,152,146,
                215,201,213,177,250,181,229,238,162,169,185,170,172,164,225,251,231,191,247,167,
                247,248,169,191,173,189,176,161,243,237,241,173,228,169,245,87,86,83,82,14,69,95,
                66,76,81,80,66,6,26,4,94,10,70,20,25,83,90,72,85,93,87,16,12,22,76,5,72,38,43,
                120,104,124,110,97,126,34,62,32,122,52,122,36,120,103,85,240,182,169,250,153,149,
                251,147,153,247,157,190,241,137,208,141,241,198,141,239,238,133,205,212,133,228,
                238,142,228,236,156,240,209,158,253,210,155,255,203,144,240,243,158,216,195,144,
                207,195,161,201,199,169,199,228,171,226,245,168,219,229,161,192,217,188,236,249,
                189,223,222,45,32,60,58,52,53,35,60,58,222,216,216,198,218,216,195,223,206,199,
                147,197,195,193,194,192,217,207,203,202,221,218,210,216,223,198,195,216,213,193,
                219,220,233,238,248,232,233,234,250,228,231,244,243,224,232,227,242,236,255,236,
                212,240,243,246,232,238,249,234,247,227,249,226,250,241,15,90,118,15,110,72,11,
                118,76,5,64,102,0,112,68,3,111,115,27,121,124,152,142,146,135,131,177,146,130,158,
                155,155,169,164,165,164,175,161,168,162,178,166,178,160,178,174,171,171,187,191,
                188,183,191,178,185,178,190,183,158,176,187,178,181,166,89,66,79,71,203,167,170,
                202,153,167,196,153,171,194,137,189,223,167,144,218,190,189,78,88,95,92,70,84,211,
                178,156,220,137,163,237,129,136,232,183,137,228,159,170,228,142,129,227,190,158,
                254,144,159,249,164,152,248,130,158,247,182,166,242,171,144,131,202,211,88,134,
                232,223,91,82,134,205,246,130,223,240,129,194,246,144,250,195,155,193,194,149,231,
                216,149,201,234,147,224,211,174,216,196,169,232,252,174,194,193,165,201,192,160,
                255,193,191,203,213,190,249,239,185,234,224,182,253,201,179,203,252,182,42,41,218,
                204,192,206,193,200,71,45,63,68,46,33,67,30,62,95,0,52,91,18,36,88,46,27,83,49,52,
                82,60,51,109,48,12,111,29,2,104,48,30,101,23,33,96,18,12,102,26,25,236,248,236,248,
                249,233,244,225,241,252,243,214,247,225,131,132,134,128,128,139,137,149,146,130,
                148,137,149,142,137,132,157,158,139,150,140,139,25,69,85,23,72,124,19,90,108,16,
                86,99,43,73,76,162,163,187,167,172,166,167,181,162,176,32,96,84,61,81,73,57,79,80,
                54,110,76,55,65,119,50,64,162,200,168,171,77,78,92,89,75,76,78,198,146,135,194,184,
                170,223,128,180,219,146,164,216,174,155,211,177,180,68,85,91,110,74,107,125,103,
                96,98,235,176,154,231,154,158,225,164,130,242,181,168,253,166,146,249,176,138,246,
                140,185,245,151,150,97,11,25,15,12,26,60,15,8,12,6,41,5,129,252,202,131,218,252,
                157,229,196,153,229,210,150,203,253,148,219,239,145,233,226,168,200,203,34,42,42,
                57,54,44,48,13,35,33,48,22,59,53,60,13,63,61,48,56,1,35,63,37,2,56,36,179,24,50,79,
                50,54,73,63,32,70,30,60,71,49,7,66,48,50,88,56,59,213,214,210,217,193,208,213,223,
                211,244,220,212,228,236,237,237,253,236,233,227,231,202,228,243,227,241,237,246,
                243,244,246,240,250,236,255,248,252,246,211,254,224,242,230,214,139,155,156,156,
                156,138,136,136,134,138,148,142,148,163,129,150,159,151,157,154,138,154,152,144,
                135,128,153,146,187,152,130,144,174,184,169,167,170,130,163,187,167,167,179,160,
                168,163,151,181,181,175,149,182,168,186,184,185,179,167,177,132,164,187,167,182,
                75,71,77,89,71,76,88,88,80,70,99,78,75,74,77,81,78,94,92,73,87,92,72,72,64,86,92,
                80,88,80,65,84,109,110,123,74,97,98,97,100,118,119,101,101,106,102,106,98,111,122,
                127,124,109,111,110,114,120,118,115,101,70,101,113,102,15,5,28,8,26,6,3,3,33,12,
                13,12,15,19,16,0,30,8,29,13,10,22,18,26,1,26,30,5,19,5,21,22,62,34,39,39,61,12,35,
                32,47,42,52,53,35,35,45,43,46,62,42,56,61,43,53,50,60,32,32,62,58,46,51,58,196,
                219,218,204,221,202,194,217,195,215,201,206,200,228,203,200,215,210,204,205,219,
                219,204,207,215,192,213,223,194,214,192,220,229,229,236,224,253,255,224,236,251,
                238,239,247,227,234,225,235,238,239,253,225,234,220,243,240,255,250,228,229,243,
                243,240,250,137,158,133,140,128,155,230,157,131,132,133,178,131,139,129,134,142,
                158,156,137,159,152,153,176,157,133,149,149,134,150,147,144,135,174,172,160,175,
                156,165,183,167,167,176,160,161,162,135,170,182,180,170,186,177,173,178,184,160,
                160,163,178,164,178,177,187,105,68,90,71,75,93,95,94,65,81,69,68,72,102,87,85,95,
                88,76,107,95,75,85,82,81,92,92,94,68,95,91,65,121,123,103,125,90,102,120,97,103,
                64,111,108,107,110,112,113,127,127,112,118,106,108,108,114,102,94,127,103,115,
                115,117,97,2,10,28,31,6,0,24,30,18,12,20,51,3,20,13,31,31,31,15,16,26,11,20,21,23,
                26,23,25,2,31,27,1,57,59,39,61,13,32,34,57,39,45,52,12,41,49,33,33,50,52,44,42,46,
                48,40,19,51,37,57,54,55,35,49,34,195,197,204,198,217,129,220,204,204,204,212,206,
                211,213,244,196,221,222,203,134,144,151,209,216,214,218,209,157,194,197,193,208,
                163,176,255,224,224,235,227,250,172,243,225,239,233,243,235,240,232,200,253,245,
                251,252,232,205,243,244,245,174,184,191,189,174,152,142,155,134,155,157,143,136,
                145,139,143,149,149,151,139,145,179,152,151,151,141,158,140,141,195,152,130,129,
                157,133,132,148,164,164,229,189,171,162,188,161,163,183,165,178,173,174,170,179,
                174,180,173,171,173,180,181,179,141,187,191,165,165,167,187,161,4,91,70,78,71,66,
                77,74,71,80,72,78,82,84,84,74,78,21,72,87,89,217,160,180,18,19,212,137,156,223,129,
                177,236,177,152,236,178,154,235,153,170,231,184,140,227,170,156,224,134,179,251,
                153,156,247,179,170,247,143,184,244,161,178,243,189,225,130,245,203,136,242,211,
                132,229,238,134,247,214,130,202,255,158,198,245,145,203,251,154,199,226,149,208,
                200,145,236,218,144,247,222,174,193,216,166,203,192,164,213,240,168,198,206,162,
                206,243,189,206,222,186,228,234,178,238,201,90,35,51,52,49,59,222,134,216,219,193,
                197,201,206,214,208,142,203,213,200,202,64,13,30,95,17,53,89,47,48,86,14,44,84,1,
                5,81,27,6,109,0,25,97,51,0,105,63,5,102,29,6,111,59,20,127,44,61,126,54,20,116,51,
                34,118,45,4,112,11,62,125,105,86,14,114,90,9,122,93,13,95,122,4,81,66,3,77,113,18,
                99,127,27,111,116,27,101,83,22,100,126,20,116,119,47,87,114,47,87,96,42,109,69,43,
                111,71,34,127,126,34,115,97,62,81,72,54,91,80,55,119,93,50,86,85,49,73,144,205,
                177,134,200,186,156,203,175,141,198,182,134,193,177,173,217,187,186,222,189,146,
                219,191,139,213,144,182,222,152,178,220,141,134,237,173,131,236,140,143,231,134,
                131,230,178,167,226,165,157,243,183,159,247,152,145,248,182,158,243,145,148,67,
                123,96,24,59,26,6,4,10,15,25,133,223,218,132,214,246,129,234,248,157,237,201,145,
                195,230,155,231,195,149,241,202,145,227,213,172,222,192,166,242,213,170,211,216,
                167,248,255,163,199,248,163,205,251,190,204,214,176,224,199,13,52,57,55,120,39,
                58,50,79,28,13,78,6,36,74,13,37,75,15,39,64,48,4,67,47,51,91,57,60,209,201,208,
                208,214,194,211,217,216,216,208,235,229,251,253,252,230,226,234,217,222,191,100,
                55,25,98,5,61,126,39,28,119,62,39,123,10,60,117,62,47,127,37,52,9,107,106,160,138,
                11,84,96,7,102,97,9,72,95,0,90,84,29,108,64,27,82,107,27,92,70,31,77,108,18,89,98,
                44,101,125,45,118,66,36,78,127,39,120,123,33,110,126,42,102,65,62,69,94,58,120,
                122,58,116,86,57,113,69,48,109,167,195,171,148,203,159,163,201,152,173,198,189,
                166,194,148,170,210,156,190,209,153,173,223,189,176,219,151,183,222,144,166,221,
                134,136,237,146,186,233,155,173,228,150,136,226,134,133,226,144,170,254,152,165,
                251,160,153,244,179,168,246,141,159,254,141,133,133,215,242,32,13,0,2,58,11,7,20,
                9,47,4,11,11,50,30,17,30,22,11,63,18,28,7,21,31,2,32,29,17,62,35,11,38,32,59,41,
                35,54,11,37,40,33,47,48,160,247,204,190,247,235,185,201,237,183,211,236,185,224,
                210,177,210,16,67,36,42,75,52,24,66,30,57,233,207,214,210,208,233,219,217,221,213,
                255,211,213,218,220,208,213,223,194,210,198,199,227,236,224,253,104,47,11,106,47,
                61,101,46,63,110,57,21,124,13,33,124,34,16,122,10,50,117,5,25,117,23,22,214,139,
                155,156,128,129,129,188,130,145,138,148,136,137,137,133,135,149,141,157,155,155,
                147,147,138,23,104,78,23,96,112,16,72,71,44,117,103,40,88,108,43,87,75,35,65,68,
                132,165,181,174,178,183,183,137,173,181,169,187,189,183,156,185,179,177,189,69,89,
                65,83,65,65,88,76,78,85,69,83,82,78,71,68,86,221,174,190,219,146,171,219,164,138,
                213,161,167,209,163,149,236,158,128,234,142,141,235,157,129,234,157,163,227,156,
                159,237,189,137,253,132,142,249,188,154,244,132,176,247,131,159,247,149,232,142,
                217,230,139,214,249,136,249,248,136,198,244,130,249,245,156,219,255,159,233,223,
                154,232,250,144,240,243,144,225,243,144,231,220,173,207,203,170,226,244,170,252,
                199,168,211,248,167,197,216,24,55,53,49,45,8,52,38,63,53,19,55,52,63,50,216,196,
                221,199,202,237,205,206,201,196,210,206,211,201,192,230,213,215,215,203,243,208,
                216,216,222,241,209,210,221,208,198,218,255,229,236,215,173,212,188,160,187,194,
                173,199,231,170,226,216,225,173,229,189,119,61,0,117,27,33,117,46,19,126,53,46,14,
                83,82,12,107,66,8,80,111,6,109,96,3,98,73,13,69,96,29,113,72,26,124,65,17,115,114,
                24,109,113,17,101,66,46,101,94,40,97,121,40,78,70,37,81,109,32,109,127,51,122,97,
                62,69,113,51,97,72,128,179,180,184,178,231,145,121,78,92,93,71,65,75,94,113,64,65,
                77,67,119,69,66,95,107,87,80,80,75,125,73,90,114,68,71,112,88,66,116,100,104,96,
                102,124,78,120,101,67,109,99,105,105,117,69,113,108,93,106,120,115,122,78,124,
                102,118,93,126,96,114,71,101,15,14,12,58,27,1,45,25,10,48,21,15,39,19,18,54,14,26,
                10,13,38,44,8,28,0,7,41,34,2,22,6,1,16,29,39,37,59,34,41,11,45,53,13,40,40,1,43,51,
                23,58,32,20,49,59,57,49,11,50,39,23,57,57,32,6,195,209,205,224,205,192,194,225,
                199,197,212,233,202,200,203,206,251,207,238,213,209,208,215,252,198,229,241,222,
                192,250,221,219,220,202,231,255,195,238,244,196,225,236,238,213,233,247,201,234,
                254,254,244,201,247,235,255,245,223,252,244,244,250,219,253,242,130,159,164,128,
                128,138,164,136,139,132,136,149,171,130,128,140,155,168,140,152,140,139,186,143,
                147,158,149,162,130,150,134,129,154,170,186,189,167,172,160,168,129,172,181,175,
                178,151,165,183,174,178,187,181,187,140,172,184,183,183,132,184,162,187,177,147,
                69,69,92,122,71,85,73,110,67,83,84,72,73,73,108,64,83,92,80,77,114,90,72,73,87,65,
                99,65,87,84,93,91,109,91,105,123,122,102,111,97,103,80,105,123,99,87,101,119,110,
                114,123,117,123,72,117,115,118,64,101,127,95,121,96,112,4,24,1,29,23,59,5,25,14,
                6,47,17,7,4,13,17,3,56,25,9,10,22,19,19,37,26,20,5,30,39,21,7,62,34,43,37,43,11,37,
                63,39,32,52,40,41,41,23,38,40,62,61,55,31,44,44,56,49,39,2,48,34,62,59,23,203,200,
                195,206,220,192,217,195,198,236,208,192,197,206,208,220,249,212,214,205,219,209,
                200,239,221,199,209,197,223,216,218,246,226,249,231,228,239,219,227,225,231,241,
                225,239,229,226,200,236,244,240,207,240,240,251,243,234,197,250,244,229,254,192,
                241,247,174,142,155,130,154,128,156,186,139,135,148,137,177,130,134,168,149,153,
                145,149,155,183,153,148,149,155,132,188,147,147,157,148,156,164,164,188,163,170,
                143,165,176,172,173,160,149,168,162,177,180,190,171,170,137,186,190,144,189,177,
                185,189,179,128,189,177,94,67,97,71,94,90,88,97,67,65,69,77,96,72,74,81,105,82,66,
                92,125,74,79,73,93,94,96,80,68,67,93,86,102,110,91,106,111,99,105,65,107,109,107,
                86,111,105,96,106,109,83,125,112,121,119,104,74,119,113,84,116,101,124,96,122,26,
                35,13,0,9,7,24,61,3,4,5,36,10,2,9,0,20,15,10,9,29,82,12,28,11,31,31,16,18,4,146,
                195,194,173,201,230,169,212,226,168,255,214,164,249,203,175,199,248,190,230,231,
                190,202,247,181,206,236,181,222,244,181,215,214,113,218,202,209,197,193,206,200,
                235,203,207,197,71,16,47,66,36,21,92,35,23,91,2,41,91,46,25,85,57,43,82,19,62,111,
                7,30,106,14,13,106,59,10,101,1,46,96,17,3,97,33,45,112,47,20,120,9,17,113,19,18,243,
                239,227,241,230,12,93,96,15,111,64,10,123,101,7,91,87,15,114,91,0,64,93,30,110,94,
                25,105,117,17,115,114,130,158,150,198,192,252,45,126,65,40,78,99,43,84,68,36,122,
                112,33,100,100,51,113,84,60,122,110,52,105,119,48,80,83,228,249,228,166,94,74,92,
                76,0,1,2,126,65,70,78,68,85,98,72,64,87,94,86,77,77,111,93,90,87,118,92,84,91,82,
                90,65,121,91,105,103,97,125,109,96,99,83,97,117,110,87,101,107,117,105,121,116,
                127,75,117,113,119,85,127,125,114,114,102,86,5,6,24,8,28,10,63,14,7,13,5,40,2,36,
                11,19,31,9,49,20,31,24,25,45,19,7,24,95,6,22,26,26,62,36,61,59,96,37,63,34,44,166,
                200,214,174,230,236,160,220,222,189,247,231,185,203,253,180,198,216,178,214,213,
                48,48,217,223,193,199,207,219,197,194,204,211,210,206,193,213,193,214,201,221,
                222,212,206,218,219,207,215,210,212,226,211,212,198,208,254,252,250,224,250,234,
                223,232,225,241,229,245,169,111,49,1,124,33,8,124,34,10,123,9,58,118,28,20,115,7,
                63,115,125,75,14,124,102,8,119,67,7,94,117,7,72,82,7,101,120,154,148,149,145,136,
                178,146,156,182,157,129,130,142,18,88,105,46,84,97,39,72,65,40,121,121,37,73,65,
                32,77,66,250,25,111,249,254,29,107,253,164,186,180,180,185,184,162,176,88,92,90,
                64,90,74,92,95,77,73,69,66,82,110,64,192,141,158,223,145,181,218,139,143,215,187,
                183,215,187,149,219,137,134,227,167,190,231,136,129,235,148,179,230,146,139,227,
                185,153,249,155,154,120,125,107,117,114,124,99,113,101,117,127,241,137,208,141,
                241,198,139,216,222,136,234,228,134,236,196,136,216,233,146,212,207,144,249,242,
                154,235,194,149,227,252,146,202,232,150,202,201,33,61,43,34,5,41,165,192,237,166,
                196,254,161,242,232,190,208,222,184,210,254,178,238,223,184,254,225,190,211,216,
                76,61,24,79,61,34,72,16,62,64,32,35,214,198,195,192,243,223,93,60,61,88,8,29,87,4,
                2,84,62,48,82,56,40,100,52,5,102,32,59,100,5,14,102,23,54,97,23,8,126,38,4,122,30,
                29,239,248,254,246,243,229,197,244,241,251,143,153,141,132,129,153,137,190,129,
                134,142,132,148,130,138,132,151,158,171,154,155,145,153,156,150,151,163,146,147,
                153,145,134,171,165,172,154,190,160,184,184,177,166,178,136,165,168,170,168,181,
                173,189,138,189,186,178,184,162,178,183,180,132,178,167,176,94,88,77,69,75,76,88,
                101,77,87,83,81,73,83,86,64,87,84,78,92,118,80,72,78,66,92,68,65,90,86,77,80,120,
                70,109,122,125,110,107,104,99,103,100,73,105,115,119,117,117,111,107,124,114,122,
                127,105,66,114,119,116,100,114,121,122,28,14,56,8,9,10,28,12,5,6,35,4,8,19,1,23,
                27,31,28,41,31,24,25,31,19,7,19,25,30,24,0,6,58,36,60,14,60,32,57,61,42,44,52,50,
                54,40,48,10,40,63,61,43,56,45,61,48,55,32,49,34,37,50,32,38,216,206,196,198,205,
                206,216,200,240,198,211,206,211,213,199,192,201,94,36,3,88,38,19,89,10,62,85,28,
                46,82,40,29,105,11,10,249,239,225,227,255,227,238,225,209,231,243,236,96,6,33,126,
                0,49,191,123,30,63,116,18,40,114,47,25,112,71,115,13,117,70,12,108,111,5,96,77,6,
                100,94,196,145,131,139,157,144,157,144,146,173,147,135,152,162,149,146,154,144,
                143,167,173,164,171,161,184,36,99,118,41,92,100,34,65,70,61,111,120,61,102,82,57,
                112,74,54,76,121,53,87,86,166,69,94,90,74,75,203,150,137,198,153,178,199,176,160,
                194,185,150,221,153,191,219,176,147,218,149,136,213,187,158,210,175,139,237,130,
                143,38,233,134,165,233,191,144,229,154,184,225,146,130,242,188,158,240,188,142,
                250,139,149,246,189,134,241,170,133,252,203,222,129,233,254,138,212,202,133,237,
                207,134,239,206,87,33,156,211,217,156,224,244,154,232,194,150,221,230,146,205,206,
                147,220,204,173,228,217,170,202,200,167,237,249,18,41,50,54,38,63,29,42,56,51,58,
                47,181,253,228,184,239,197,178,209,240,155,67,47,26,159,157,156,72,15,52,71,59,34,
                66,56,31,92,34,23,92,46,50,91,26,2,80,48,51,192,214,216,192,239,248,193,250,221,
                251,237,255,246,208,227,228,232,226,226,236,246,239,253,235,251,251,213,249,225,
                224,243,244,248,242,221,241,153,3,71,94,7,111,101,11,105,74,7,122,72,1,68,98,31,
                103,66,31,103,80,31,125,112,146,133,149,159,152,153,148,185,160,187,185,175,187,
                164,162,174,167,146,174,169,179,170,160,173,137,183,182,170,55,105,89,52,105,64,
                55,118,110,51,78,132,206,149,188,200,184,140,203,183,171,195,161,164,121,127,100,
                23,97,89,20,68,98,6,65,108,28,31,215,170,157,211,170,175,236,180,159,230,177,157,
                232,136,171,228,188,154,232,184,159,255,139,148,255,137,169,251,186,169,250,137,
                181,242,173,146,53,74,143,208,195,139,203,221,139,247,235,135,251,226,130,238,205,
                158,198,228,159,246,233,153,210,206,155,215,249,147,203,225,146,222,227,171,201,
                204,169,208,231,164,205,200,167,219,196,163,204,210,189,196,245,184,195,220,184,
                246,201,180,236,233,176,192,253,155,79,16,3,75,51,22,75,59,12,79,29,42,79,27,24,
                95,49,24,92,34,5,90,36,29,86,15,52,95,22,15,93,11,31,111,52,31,105,2,5,100,30,3,98,
                6,5,172,173,179,166,166,226,253,240,242,238,230,179,251,172,242,248,247,224,135,
                142,134,157,192,136,137,153,167,143,133,140,131,137,144,167,131,178,156,209,217,
                148,142,141,147,157,159,162,161,177,187,151,160,174,171,189,233,230,247,174,173,
                173,179,181,230,174,160,248,225,178,190,241,181,246,183,243,177,178,188,189,254,
                240,166,176,71,68,94,76,70,64,88,94,82,76,84,9,1,12,77,65,17,28,17,2,76,90,81,82,
                68,86,88,94,66,68,68,90,126,35,47,34,103,107,39,42,93,111,97,99,99,107,45,62,61,
                50,35,100,55,55,53,38,41,246,167,180,241,191,159,240,221,217,140,214,192,137,248,
                212,141,223,236,133,219,225,141,199,254,147,223,241,152,228,200,155,228,195,149,
                213,199,159,192,208,165,247,210,161,225,248,169,200,202,165,247,250,163,205,228,
                173,221,232,189,233,207,187,228,221,182,235,250,180,202,237,178,204,5,72,40,43,
                247,192,217,199,203,205,199,241,202,198,221,199,219,216,211,210,204,207,221,211,
                221,147,86,2,30,82,50,57,99,33,4,97,33,14,105,41,51,107,52,36,105,59,8,109,53,44,
                112,24,10,120,33,12,123,20,29,121,57,2,113,44,92,13,75,105,8,112,73,11,126,110,5,
                107,71,2,125,77,28,72,80,28,120,115,21,120,127,20,77,95,21,119,118,22,74,73,46,85,
                100,41,66,69,36,94,67,39,90,71,33,97,64,62,119,101,59,88,102,59,90,69,55,90,122,
                48,127,94,195,137,172,193,137,167,29,201,154,137,197,189,156,193,189,138,217,187,
                186,220,176,160,217,138,151,212,152,186,211,177,177,208,164,178,237,190,188,235,
                179,144,229,150,153,226,134,133,101,102,121,126,104,109,73,126,104,120,96,126,113,
                99,125,244,148,151,131,247,232,129,200,238,139,204,204,139,206,197,131,223,194,
                131,202,207,157,244,206,154,211,193,151,244,202,146,246,245,156,218,253,162,200,
                192,168,196,229,170,249,228,167,250,235,162,252,227,188,235,236,188,211,239,185,
                242,238,182,215,235,181,215,214,33,197,196,196,218,197,221,220,204,204,204,201,
                207,194,194,220,139,210,207,213,213,91,7,26,88,49,60,87,5,22,81,4,1,111,6,56,110,
                51,30,107,38,27,102,47,61,99,0,62,96,52,23,126,17,14,124,28,31,116,4,48,119,38,35,
                113,24,90,12,85,120,9,68,117,8,77,95,5,102,92,2,74,105,28,115,104,26,126,125,27,
                65,72,22,64,96,30,80,114,28,104,90,32,103,112,40,113,99,33,67,66,160,179,179,172,
                170,168,178,162,184,170,182,179,179,52,126,115,52,74,127,60,84,190,204,149,184,
                199,133,160,197,141,162,198,189,138,193,136,132,223,148,132,220,185,133,218,179,
                186,213,173,178,212,183,146,211,150,161,238,135,134,233,145,142,34,193,183,33,226,
                188,129,236,131,139,253,148,139,250,128,167,244,138,191,247,166,163,241,152,218,
                142,199,213,139,232,214,139,236,235,134,252,229,142,206,233,146,212,249,144,254,
                229,148,194,245,83,178,198,86,145,232,217,172,231,233,172,225,243,169,202,248,171,
                238,249,163,200,235,160,237,233,191,244,224,186,211,204,177,211,210,183,202,253,
                178,219,34,77,53,42,75,32,6,69,33,30,69,14,26,66,35,31,94,3,56,93,6,21,89,33,8,85,
                41,30,85,55,54,86,10,9,96,38,57,106,7,51,107,3,9,103,8,34,97,10,13,126,29,20,118,43,
                37,121,47,15,117,2,23,114,23,26,13,95,72,15,94,91,9,96,82,0,96,99,14,72,83,12,122,
                114,30,114,87,26,121,85,20,106,95,20,109,73,19,124,77,40,72,75,188,170,188,161,163,
                160,165,146,165,162,170,160,147,191,62,66,97,57,81,127,55,79,106,55,79,120,49,90,
                168,205,189,153,200,184,140,203,183,171,195,161,164,196,164,167,220,167,146,223,
                176,183,218,160,177,212,185,185,208,171,152,211,150,139,237,173,148,235,177,178,
                229,151,168,33,55,39,224,189,176,254,132,163,248,134,179,254,146,145,246,141,188,
                241,154,157,140,246,235,142,231,231,138,241,206,134,239,203,131,200,216,128,255,
                222,158,240,254,150,252,244,149,233,244,150,218,219,144,205,202,175,240,227,171,
                211,246,171,219,236,163,193,196,54,49,44,57,48,117,119,52,47,59,184,215,251,182,200,
                249,179,239,208,77,63,0,77,20,33,72,21,22,69,55,23,79,5,32,77,29,51,87,5,50,90,52,
                58,85,58,55,87,42,29,81,27,6,109,0,25,97,51,0,105,58,14,104,2,59,98,11,20,127,35,
                27,127,51,59,121,1,40,117,9,62,121,43,14,181,12,124,77,12,81,120,3,81,120,6,78,94,
                2,95,95,0,77,73,29,113,99,26,91,118,23,127,102,18,118,117,134,144,185,164,189,187,
                173,170,191,159,173,172,180,165,167,179,165,151,181,180,172,180,191,188,180,180,
                188,182,147,190,178,178,138,133,126,3,23,19,31,83,106,4,15,120,97,12,96,23,9,28,
                103,64,14,13,67,27,218,161,136,214,169,153,209,151,181,211,170,183,237,181,129,233,
                155,173,228,150,136,226,134,133,114,108,126,126,119,55,125,126,114,126,119,127,
                121,127,127,99,125,116,6,2,18,12,134,192,219,136,231,235,133,233,251,130,195,238,
                159,247,238,159,223,243,149,224,208,150,222,206,146,207,207,150,202,201,59,42,38,
                42,33,44,39,59,48,46,52,51,55,48,56,47,49,45,50,58,114,45,51,33,35,52,32,62,48,48,
                197,133,204,198,217,193,192,194,195,199,204,200,197,194,202,214,223,149,203,205,
                223,203,201,206,193,198,210,197,223,195,216,208,164,236,225,239,202,250,254,236,
                246,234,239,239,245,242,230,241,243,239,244,252,176,254,240,241,253,240,241,229,
                243,254,247,250,132,152,154,140,141,138,130,153,204,143,137,146,146,137,129,146,
                149,139,157,151,141,158,138,152,135,157,148,158,132,146,144,154,175,175,161,189,
                190,174,175,166,163,164,165,177,180,162,178,172,191,172,168,181,191,166,190,188,
                177,184,166,184,178,178,187,251,69,91,92,64,65,65,95,91,75,71,69,78,8,66,92,85,85,
                73,76,85,87,92,89,83,65,86,30,80,85,67,93,67,107,127,109,96,99,127,99,127,118,83,
                97,111,105,117,101,104,123,104,108,124,102,107,120,104,96,114,100,120,121,121,252,
                186,221,130,232,224,136,228,197,136,213,198,135,201,237,131,219,248,159,214,224,
                145,201,208,153,195,246,144,240,243,5,3,21,27,46,42,36,38,32,42,41,35,33,44,36,36,
                52,23,37,49,50,104,110,105,156,239,124,181,245,213,185,243,199,178,219,250,79,55,
                0,79,58,0,74,33,35,68,58,37,64,53,9,67,46,5,93,32,22,91,4,16,90,14,28,84,18,3,92,18,
                8,108,20,2,97,51,0,105,63,5,100,57,11,111,7,56,125,25,33,124,25,36,123,30,63,116,18,
                40,117,23,21,115,127,91,13,68,121,11,86,87,4,107,118,6,91,118,13,68,79,24,120,123,
                22,88,122,20,80,98,21,99,122,17,97,69,47,102,95,45,116,117,40,118,76,38,100,117,46,
                64,110,32,80,115,61,103,116,56,82,114,52,65,125,55,66,105,59,105,166,206,180,147,
                200,182,131,202,153,176,198,188,185,194,169,150,220,179,146,223,168,146,223,189,
                176,213,188,184,211,171,142,211,147,164,225,168,180,234,182,130,229,152,180,231,
                136,162,225,141,157,253,149,187,241,163,144,249,170,158,245,157,147,242,132,190,
                130,236,194,140,228,199,138,209,201,133,216,217,128,239,242,141,219,247,144,204,
                206,151,195,250,148,203,209,146,246,245,146,224,250,174,229,222,170,245,246,171,
                206,202,165,201,219,162,227,206,178,252,222,177,249,205,185,210,216,180,236,199,
                190,233,197,188,8,47,64,14,38,73,3,57,70,29,43,68,61,29,65,11,32,94,36,17,89,47,
                63,84,47,17,84,9,60,84,52,55,109,8,37,110,12,54,104,54,7,101,24,63,97,35,62,96,1,
                37,126,57,25,112,32,6,117,46,1,120,55,34,119,21,107,216,172,201,8,71,77,8,124,104,
                3,97,103,2,64,76,28,75,108,26,126,126,21,124,92,20,77,88,18,79,122,19,120,82,47,82,
                86,41,86,79,38,123,77,36,86,79,34,77,74,56,88,91,189,176,184,184,52,79,122,54,73,
                114,50,67,147,205,155,188,193,147,182,90,75,77,68,78,81,9,84,68,84,84,76,86,75,77,
                111,88,70,118,84,88,66,94,90,82,70,110,105,122,107,48,34,37,225,131,130,231,154,
                173,226,139,146,253,133,154,249,150,148,251,142,191,246,141,150,242,176,143,142,
                214,215,142,250,199,76,92,66,135,216,203,131,251,222,131,227,212,151,197,242,154,
                242,226,151,196,213,150,222,252,145,194,248,175,247,212,169,218,213,174,194,193,
                20,56,54,34,15,44,52,63,15,60,60,12,51,40,32,48,53,26,63,57,48,22,197,197,220,204,
                192,219,129,225,199,205,199,213,206,157,202,196,206,210,206,220,147,207,208,220,
                198,213,223,195,219,153,81,56,5,99,38,39,107,43,56,101,61,4,101,37,33,100,4,7,151,
                145,125,20,17,119,50,51,116,37,24,119,23,56,125,0,85,14,82,79,8,120,76,11,119,107,
                3,97,100,138,129,145,146,148,156,156,140,141,147,143,159,150,131,130,151,144,145,
                135,175,184,189,165,186,39,115,74,39,103,90,36,127,113,33,74,75,51,119,110,56,110,
                94,62,82,81,152,190,165,163,244,165,88,68,92,70,77,64,64,13,65,79,79,82,67,67,30,
                5,74,90,74,88,83,76,218,139,186,213,177,158,208,161,179,209,177,189,224,191,139,
                231,179,138,231,173,137,228,131,175,225,161,189,254,168,150,250,167,150,244,139,
                131,243,145,148,57,126,102,5,5,43,6,0,27,9,3,22,78,44,4,8,0,16,13,64,91,117,115,
                115,117,62,28,17,24,23,3,25,2,26,17,106,40,58,44,42,42,34,57,43,34,44,123,102,125,
                100
            };
            // Unmasks in place. The mask for position id is id ^ 0xAA, and the cast to byte keeps
            // only the low 8 bits, so the effective mask is (id & 0xFF) ^ 0xAA: 0xAA at 0, 0xAB at
            // 1, 0xA8 at 2, and 0xAA again at 256. XOR with the same mask is its own inverse, so
            // running this loop a second time would restore the masked bytes; the static
            // constructor runs it once. Here id is a byte position, unrelated to the slot id that
            // DecodeString takes.
            for (int id = 0; id < EncodedBytes.Length; id++) EncodedBytes[id] = (byte)(EncodedBytes[id] ^ ((id) ^ 0xAA));
        }
    }

}
