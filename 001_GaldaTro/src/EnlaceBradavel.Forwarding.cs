/*
 * Keeps one Windows Filtering Platform filter, together with its own provider and sublayer, under
 * fixed GUID keys through P/Invoke into fwpuclnt.dll. Ensure checks the struct layouts against a
 * 64-bit ABI, opens an engine session and returns early when the filter already validates;
 * otherwise it adds provider, sublayer and filter, tolerating ones that already exist, and then
 * validates again. Validate reads the stored filter back and compares layer, sublayer, flags,
 * action, provider and both range conditions with the expected values. Remove deletes filter,
 * sublayer and provider in that order, ignoring keys that are absent. Every path that opens an
 * engine closes it in finally.
 */
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace GaldaTro
{
    internal static class ForwardPolicy
    {
        /// <summary>
        /// Exists lets a repeated add of the provider or sublayer pass; NotFound marks an absent
        /// object in lookups and deletes.
        /// </summary>
        private const uint Exists = 0x80320009; private const uint NotFound = 0x80320003;
        /// <summary>
        /// Fixed keys let Validate, Ensure and Remove find the same objects across runs and
        /// processes.
        /// </summary>
        internal static readonly Guid ProviderKey = new Guid("b89b3ce0-7a84-481d-bc42-487944fd6729");
        internal static readonly Guid SubLayerKey = new Guid("d14bba9e-91f4-4a7b-aaeb-088ec388b540");
        internal static readonly Guid FilterKey = new Guid("14808d3a-7caa-4ed3-a925-6367f58231cd");
        private static readonly Guid Layer = new Guid("a82acc24-4ee1-4ee1-b465-fd1d25cb10a4");
        private static readonly Guid Source = new Guid("ae96897e-2e94-4bc9-b313-b27ee80e574d");
        private static readonly Guid Destination = new Guid("2d79133b-b390-45c6-8699-acaceaafed33");
        [DllImport("fwpuclnt.dll", CharSet = CharSet.Unicode)] private static extern uint FwpmEngineOpen0(string server, uint auth, IntPtr identity, IntPtr session, out IntPtr engine);
        [DllImport("fwpuclnt.dll")] private static extern uint FwpmEngineClose0(IntPtr engine);
        [DllImport("fwpuclnt.dll")] private static extern uint FwpmProviderAdd0(IntPtr engine, ref Provider provider, IntPtr sd);
        [DllImport("fwpuclnt.dll")] private static extern uint FwpmSubLayerAdd0(IntPtr engine, ref SubLayer layer, IntPtr sd);
        [DllImport("fwpuclnt.dll")] private static extern uint FwpmFilterAdd0(IntPtr engine, ref Filter filter, IntPtr sd, out ulong id);
        [DllImport("fwpuclnt.dll")] private static extern uint FwpmFilterGetByKey0(IntPtr engine, ref Guid key, out IntPtr filter);
        [DllImport("fwpuclnt.dll")] private static extern uint FwpmFilterDeleteByKey0(IntPtr engine, ref Guid key);
        [DllImport("fwpuclnt.dll")] private static extern uint FwpmSubLayerDeleteByKey0(IntPtr engine, ref Guid key);
        [DllImport("fwpuclnt.dll")] private static extern uint FwpmProviderDeleteByKey0(IntPtr engine, ref Guid key);
        [DllImport("fwpuclnt.dll")] private static extern void FwpmFreeMemory0(ref IntPtr memory);
        /// <summary>
        /// Explicit 16-byte union: a type tag at offset 0 and, at offset 8, either a 32-bit number
        /// or a pointer, so the payload is read according to Type.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 16)] internal struct Value { [FieldOffset(0)] public uint Type; [FieldOffset(8)] public uint Number; [FieldOffset(8)] public IntPtr Pointer; }
        private struct ByteBlob { public uint Size; public IntPtr Data; }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)] private struct Display { [MarshalAs(UnmanagedType.LPWStr)] public string Name; [MarshalAs(UnmanagedType.LPWStr)] public string Description; }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)] private struct Provider { public Guid Key; public Display Display; public uint Flags; public ByteBlob Data; [MarshalAs(UnmanagedType.LPWStr)] public string Service; }
        private struct SubLayer { public Guid Key; public Display Display; public uint Flags; public IntPtr Provider; public ByteBlob Data; public ushort Weight; }
        /// <summary>
        /// 40 bytes per condition; Validate and Ensure step through condition arrays by exactly
        /// this size.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 40)] private struct Condition { [FieldOffset(0)] public Guid Key; [FieldOffset(16)] public uint Match; [FieldOffset(24)] public Value Value; }
        private struct Action { public uint Type; public Guid Key; }
        /// <summary>
        /// Field order follows the native filter layout; AbiValid requires it to marshal to 192
        /// bytes before Ensure writes one.
        /// </summary>
        private struct Filter
        {
            public Guid Key; public Display Display; public uint Flags; public IntPtr Provider; public ByteBlob Data;
            public Guid Layer; public Guid SubLayer; public Value Weight; public uint Count; public IntPtr Conditions;
            public Action Action; public ulong Context; public IntPtr Reserved; public ulong Id; public Value EffectiveWeight;
        }
        private struct Range { public Value Low; public Value High; }
        /// <summary>
        /// Any nonzero status becomes WFP_ plus eight uppercase hex digits, a message SafeCode
        /// passes through unchanged.
        /// </summary>
        private static void Check(uint code) { if (code != 0) throw new InvalidOperationException("WFP_" + code.ToString("X8")); }
        /// <summary>
        /// Opens a local session because the server argument is null; each caller must close the
        /// returned handle.
        /// </summary>
        private static IntPtr Open() { IntPtr h; Check(FwpmEngineOpen0(null, 10, IntPtr.Zero, IntPtr.Zero, out h)); return h; }
        /// <summary>
        /// Builds a tagged Value of type 3 carrying a plain number, the form the range bounds use.
        /// </summary>
        private static Value UInt(uint n) { return new Value { Type = 3, Number = n }; }
        internal static bool AbiValid()
        {
            // Expected sizes assume 8-byte pointers, so a 32-bit process fails the first check and
            // Ensure refuses with WFP_ABI.
            return IntPtr.Size == 8 && Marshal.SizeOf(typeof(Value)) == 16 && Marshal.SizeOf(typeof(Condition)) == 40 &&
                Marshal.SizeOf(typeof(Filter)) == 192 && Marshal.SizeOf(typeof(Provider)) == 64 && Marshal.SizeOf(typeof(SubLayer)) == 72;
        }
        /// <summary>
        /// Opens and closes its own session so it can be called without an engine handle.
        /// </summary>
        internal static bool IsValid()
        {
            IntPtr engine = Open();
            try { return Validate(engine); } finally { FwpmEngineClose0(engine); }
        }
        private static bool Validate(IntPtr engine)
        {
            Guid key = FilterKey; IntPtr pointer; uint code = FwpmFilterGetByKey0(engine, ref key, out pointer);
            // A missing filter is an ordinary false rather than an error; any other failure throws
            // through Check.
            if (code == NotFound) return false;
            Check(code);
            try
            {
                // Copies the filter out of engine-owned memory, which the finally frees once the
                // comparison is done.
                Filter f = (Filter)Marshal.PtrToStructure(pointer, typeof(Filter));
                // Any mismatch in layer, sublayer, condition count, action type, required or
                // forbidden flag bits, or a null provider pointer returns false.
                if (f.Layer != Layer || f.SubLayer != SubLayerKey || f.Count != 2 || f.Action.Type != 0x1001 ||
                    (f.Flags & 0x01) == 0 || (f.Flags & 0x20) != 0 || f.Provider == IntPtr.Zero) return false;
                // The filter's provider field points to a GUID, which is read and compared with
                // ProviderKey.
                if ((Guid)Marshal.PtrToStructure(f.Provider, typeof(Guid)) != ProviderKey) return false;
                for (int i = 0; i < 2; i++)
                {
                    // Conditions sit contiguously 40 bytes apart; the first must use the Source
                    // key and the second the Destination key.
                    Condition c = (Condition)Marshal.PtrToStructure(IntPtr.Add(f.Conditions, i * 40), typeof(Condition));
                    if (c.Key != (i == 0 ? Source : Destination) || c.Match != 5 || c.Value.Type != 0x102 || c.Value.Pointer == IntPtr.Zero) return false;
                    // Each condition's value points to a Range of two tagged numbers, and both
                    // conditions must carry the same bounds.
                    Range r = (Range)Marshal.PtrToStructure(c.Value.Pointer, typeof(Range));
                    if (r.Low.Type != 3 || r.High.Type != 3 || r.Low.Number != 0x0ACB0003 || r.High.Number != 0x0ACBFFFE) return false;
                }
                return true;
            }
            finally { FwpmFreeMemory0(ref pointer); }
        }
        internal static void Ensure()
        {
            // Refuses before any struct is marshalled into unmanaged memory.
            if (!AbiValid()) throw new InvalidOperationException("WFP_ABI");
            IntPtr engine = Open();
            // Buffers hold one provider GUID (16 bytes), one Range of two 16-byte Values (32) and
            // two 40-byte Conditions (80); all are freed in finally.
            IntPtr providerPointer = Marshal.AllocHGlobal(16), rangePointer = Marshal.AllocHGlobal(32), conditions = Marshal.AllocHGlobal(80);
            try
            {
                // An early return here still runs the finally, so buffers and the engine handle
                // are released.
                if (Validate(engine)) return;
                Marshal.StructureToPtr(ProviderKey, providerPointer, false);
                Provider provider = new Provider { Key = ProviderKey, Display = new Display { Name = "GaldaTro", Description = "Aislamiento de equipos Bradavel" }, Flags = 0x01, Service = "GaldaTroGuard" };
                // Tolerating Exists lets a run that stopped after adding the provider or sublayer
                // carry on to the filter.
                uint code = FwpmProviderAdd0(engine, ref provider, IntPtr.Zero); if (code != Exists) Check(code);
                SubLayer layer = new SubLayer { Key = SubLayerKey, Display = new Display { Name = "GaldaTro" }, Flags = 0x01, Provider = providerPointer, Weight = 30720 };
                code = FwpmSubLayerAdd0(engine, ref layer, IntPtr.Zero); if (code != Exists) Check(code);
                // A single Range is written once and both conditions point at it.
                Marshal.StructureToPtr(new Range { Low = UInt(0x0ACB0003), High = UInt(0x0ACBFFFE) }, rangePointer, false);
                for (int i = 0; i < 2; i++) Marshal.StructureToPtr(new Condition { Key = i == 0 ? Source : Destination, Match = 5, Value = new Value { Type = 0x102, Pointer = rangePointer } }, IntPtr.Add(conditions, i * 40), false);
                // Shares the provider buffer with the sublayer and takes the two-entry conditions
                // array built above.
                Filter filter = new Filter { Key = FilterKey, Display = new Display { Name = "GaldaTro: bloquear entre negocios" }, Flags = 0x01, Provider = providerPointer, Layer = Layer, SubLayer = SubLayerKey, Count = 2, Conditions = conditions, Action = new Action { Type = 0x1001 }, Weight = new Value { Type = 1, Number = 15 } };
                ulong id; Check(FwpmFilterAdd0(engine, ref filter, IntPtr.Zero, out id));
                // Reads the filter back through the same checks, so a stored filter that differs
                // from what was asked fails with WFP_VERIFY.
                if (!Validate(engine)) throw new InvalidOperationException("WFP_VERIFY");
            }
            finally { Marshal.FreeHGlobal(conditions); Marshal.FreeHGlobal(rangePointer); Marshal.FreeHGlobal(providerPointer); FwpmEngineClose0(engine); }
        }
        internal static void Remove()
        {
            IntPtr engine = Open();
            try
            {
                // The filter references the sublayer and provider, so it goes first; skipping
                // NotFound lets a repeated removal succeed.
                Guid key = FilterKey; uint code = FwpmFilterDeleteByKey0(engine, ref key); if (code != NotFound) Check(code);
                key = SubLayerKey; code = FwpmSubLayerDeleteByKey0(engine, ref key); if (code != NotFound) Check(code);
                key = ProviderKey; code = FwpmProviderDeleteByKey0(engine, ref key); if (code != NotFound) Check(code);
            }
            finally { FwpmEngineClose0(engine); }
        }
    }
}
