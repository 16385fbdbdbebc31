/*
 * Counts how a WinForms application is used and hands each count to UsageTransport. Start wires a
 * message filter that timestamps user input, an Idle handler that binds visible catalogued forms,
 * a one-second UI timer that counts active seconds, and two thread-pool timers that flush the
 * transport. Each bound form gets a Binding that records opens and hooks clicks on catalogued
 * controls not flagged instrumented. Instrumented handlers call Enter instead, which uses an
 * AsyncLocal chain and a stack walk to count one click per dispatched message. Enter and Action do
 * nothing until Start has run, and the entry points discard exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FacturacionWindows.Services.Uso
{
    internal sealed class UsageRow
    {
        public string Day { get; set; }
        public string Window { get; set; }
        public string Action { get; set; }
        public string Kind { get; set; }
        public long Count { get; set; }
        /// <summary>
        /// Grouping key built from all four fields; an open record has an empty Action, so the key
        /// has two adjacent pipes, for example "d|W||open".
        /// </summary>
        internal string Identity { get { return Day + "|" + Window + "|" + Action + "|" + Kind; } }
    }

    internal static class UsageMonitor
    {
        private sealed class EmptyDispatch : IDisposable { public void Dispose() { } }
        /// <summary>
        /// One link of a per-async-flow stack of handler methods; Dispose pops back to the
        /// enclosing link, so callers must dispose in nesting order, typically with using.
        /// </summary>
        private sealed class Dispatch : IDisposable
        {
            internal readonly System.Reflection.MethodBase Method;
            private readonly Dispatch previous;
            internal Dispatch(Dispatch value, System.Reflection.MethodBase method) { previous = value; Method = method; }
            public void Dispose() { dispatch.Value = previous; }
        }
        private sealed class ActivityFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                // Any of the listed input messages refreshes lastInput; returning false lets every
                // message continue to its control.
                if (m.Msg == 0x0100 || m.Msg == 0x0101 || m.Msg == 0x0200 || m.Msg == 0x0201 || m.Msg == 0x0204 || m.Msg == 0x020A) lastInput = Stopwatch.GetTimestamp();
                return false;
            }
        }
        internal sealed class Binding
        {
            private readonly Form form;
            private readonly UsageContext identity;
            private readonly UsageTransport transport;
            private readonly string window;
            /// <summary>
            /// Weak visited set, so each control is hooked once and disposed controls are not kept
            /// alive by this table.
            /// </summary>
            private readonly ConditionalWeakTable<Control, object> controls = new ConditionalWeakTable<Control, object>();
            private readonly HashSet<ToolStripItem> menu = new HashSet<ToolStripItem>();

            internal Binding(Form owner, UsageContext tenant, UsageTransport sink)
            {
                form = owner; identity = tenant; transport = sink; window = owner.GetType().FullName;
                transport.Record(identity, window, "", "open", 1L);
                Attach(form);
                // Counts an open again each time the form becomes visible, since a hidden and
                // re-shown form keeps its Binding.
                form.VisibleChanged += (s, e) => { try { if (enabled && form.Visible) transport.Record(identity, window, "", "open", 1L); } catch { } };
            }

            internal void Seconds() { transport.Record(identity, window, "", "seconds", 1L); }
            internal void RecordAction(string name) { transport.Record(identity, window, name, "click", 1L); }

            private void Attach(Control control)
            {
                // Guards against hooking a control twice when ControlAdded fires for a control
                // already reached by the recursive walk.
                if (controls.TryGetValue(control, out _)) return;
                controls.Add(control, new object());
                // Buttons whose (designer) process never calls UsageMonitor.Action still count
                // clicks here, for recognized buttons only, so instrumentation stays optional.
                if (control is Button && UsageCatalog.Action(window, control.Name)
                    && !UsageCatalog.Instrumented(window, control.Name))
                {
                    var name = control.Name;
                    control.Click += (s, e) => { try { if (enabled) transport.Record(identity, window, name, "click", 1L); } catch { } };
                }
                if (control is ToolStrip strip) foreach (ToolStripItem item in strip.Items) AttachMenu(item);
                // Controls added later are hooked as they arrive, and the same handler is added to
                // each of them so deeper additions are caught too.
                control.ControlAdded += (_, e) => { try { Attach(e.Control); } catch { } };
                foreach (Control child in control.Controls) Attach(child);
            }

            private void AttachMenu(ToolStripItem item)
            {
                if (!menu.Add(item)) return;
                // Items with children are only containers and are not counted; only leaf items get
                // a Click hook.
                if (item is ToolStripDropDownItem parent && parent.DropDownItems.Count > 0)
                {
                    foreach (ToolStripItem child in parent.DropDownItems) AttachMenu(child);
                }
                else if (UsageCatalog.Action(window, item.Name) && !UsageCatalog.Instrumented(window, item.Name))
                {
                    var name = item.Name;
                    item.Click += (s, e) => { try { if (enabled) transport.Record(identity, window, name, "click", 1L); } catch { } };
                }
            }
        }

        private static Func<UsageContext> context;
        private static UsageTransport transport;
        private static System.Threading.Timer worker, persist;
        private static System.Windows.Forms.Timer active;
        /// <summary>
        /// Set once the background read of the paused state finishes, whether it succeeded or not;
        /// binding and action counting wait for it.
        /// </summary>
        private static volatile bool loaded;
        /// <summary>
        /// Zero or one, swapped with Interlocked so a timer callback is skipped while the previous
        /// flush of the same kind is still running.
        /// </summary>
        private static int running, persisting;
        private static long lastScan;
        private static string directory;
        /// <summary>
        /// Weak table keyed by form, so closed forms can be collected along with their Binding.
        /// </summary>
        private static readonly ConditionalWeakTable<Form, Binding> bound = new ConditionalWeakTable<Form, Binding>();
        /// <summary>
        /// Scopes that have already recorded a session in this process; touched only on the UI
        /// thread through EnsureBinding.
        /// </summary>
        private static readonly HashSet<string> sessions = new HashSet<string>();
        private static readonly AsyncLocal<Dispatch> dispatch = new AsyncLocal<Dispatch>();
        private static readonly IDisposable emptyDispatch = new EmptyDispatch();
        private static volatile bool enabled = true;
        private static long lastInput = Stopwatch.GetTimestamp();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IDisposable Enter(Form form, object sender, string actions)
        {
            try
            {
                var outer = dispatch.Value;
                var frames = new System.Diagnostics.StackTrace(1, false).GetFrames();
                // With no enclosing link, the call is counted. Inside one, the walk climbs from
                // the caller's parent: reaching the enclosing handler first means a nested call
                // made by that handler, which is not counted, while reaching a Control WndProc
                // first means a new message dispatch, which is.
                var intercepted = outer == null;
                if (!intercepted && frames != null)
                    foreach (var frame in frames.Skip(1))
                    {
                        var method = frame.GetMethod();
                        if (method == outer.Method) break;
                        if (method.Name == "WndProc" && typeof(Control).IsAssignableFrom(method.DeclaringType)) { intercepted = true; break; }
                    }
                // frames[0] is the calling handler; it becomes the marker that later nested calls
                // stop at.
                var current = new Dispatch(outer, frames == null ? null : frames[0].GetMethod());
                try { if (intercepted) Action(form, sender, actions); } catch { }
                dispatch.Value = current;
                return current;
            }
            catch { return emptyDispatch; }
        }

        internal static void Start(Func<UsageContext> factory, string version)
        {
            try
            {
                // Only the first call takes effect; later calls return without replacing the
                // factory or timers.
                if (transport != null) return;
                context = factory;
                directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bradavel", "Uso");
                // Counting stays off until the background task has checked whether collection is
                // paused, and stays off if that check throws.
                enabled = false;
                transport = new UsageTransport(directory, version, null);
                Task.Run(() => { try { enabled = !transport.IsPaused(); transport.PruneInactive(); } catch { enabled = false; } finally { loaded = true; } });
                Application.AddMessageFilter(new ActivityFilter());
                Application.Idle += Scan;
                active = new System.Windows.Forms.Timer { Interval = 1000 };
                active.Tick += Tick;
                active.Start();
                worker = new System.Threading.Timer(async _ => {
                    // First runs after 20 seconds and then every 15, but skips while disabled,
                    // while a paused.txt file exists in the data directory, or while the previous
                    // run is still going.
                    if (!enabled || File.Exists(Path.Combine(directory, "paused.txt")) || Interlocked.Exchange(ref running, 1) != 0) return;
                    try { await transport.Flush(true).ConfigureAwait(false); } catch { } finally { Interlocked.Exchange(ref running, 0); }
                }, null, TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(15));
                // Runs every 2 seconds with Flush(false), independent of enabled and of
                // paused.txt.
                persist = new System.Threading.Timer(async _ => {
                    if (Interlocked.Exchange(ref persisting, 1) != 0) return;
                    try { await transport.Flush(false).ConfigureAwait(false); } catch { } finally { Interlocked.Exchange(ref persisting, 0); }
                }, null, TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(2));
                Application.ApplicationExit += (s, e) => {
                    enabled = false;
                    if (worker != null) worker.Dispose();
                    if (persist != null) persist.Dispose();
                    if (active != null) active.Dispose();
                    // A foreground thread keeps the process alive until Drain returns, bounded by
                    // the 5-second argument.
                    var last = new Thread(() => { try { transport.Drain(TimeSpan.FromSeconds(5)); } catch { } }) { IsBackground = false, Name = "Bradavel - guardar contadores locales" };
                    last.Start();
                };
            }
            catch { }
        }

        private static void Scan(object sender, EventArgs e)
        {
            try
            {
                var elapsed = Stopwatch.GetTimestamp();
                // Stopwatch.Frequency / 2 ticks is half a second, so frequent Idle events trigger
                // at most two scans per second.
                if (elapsed - lastScan < Stopwatch.Frequency / 2) return;
                lastScan = elapsed;
                foreach (var form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (!form.Visible || form.IsDisposed || !UsageCatalog.Window(form.GetType().FullName)) continue;
                    var identity = context();
                    if (identity == null) continue;
                    // Checked after context() runs, so the factory is called for each visible
                    // catalogued form even while counting is still off.
                    if (!loaded || !enabled) continue;
                    EnsureBinding(form, identity);
                }
            }
            catch { }
        }

        private static Binding EnsureBinding(Form form, UsageContext identity)
        {
            Binding found;
            if (bound.TryGetValue(form, out found)) return found;
            found = new Binding(form, identity, transport);
            bound.Add(form, found);
            // Records one session per Scope per process, the first time any form is bound for that
            // scope.
            if (sessions.Add(identity.Scope)) transport.Record(identity, "app", "", "session", 1L);
            return found;
        }

        internal static void Action(Form form, object sender, string fallback)
        {
            try
            {
                // InvokeRequired returns early on calls from other threads, so bindings and the
                // sessions set are touched only on the form's thread.
                if (!loaded || !enabled || transport == null || form == null || form.IsDisposed || form.InvokeRequired || !UsageCatalog.Window(form.GetType().FullName)) return;
                Binding item;
                if (!bound.TryGetValue(form, out item))
                {
                    var tenant = context();
                    if (tenant == null) return;
                    item = EnsureBinding(form, tenant);
                }
                // fallback is a pipe-separated list of allowed action names. With
                // "btnSave|btnSaveClose", a sender named btnSaveClose records btnSaveClose, while
                // a sender named panel1, or a sender with no name, records btnSave. A null
                // fallback throws and is discarded.
                var fallbacks = fallback.Split('|');
                var control = sender as Control;
                var stripItem = sender as ToolStripItem;
                var name = control != null ? control.Name : stripItem != null ? stripItem.Name : null;
                if (!fallbacks.Contains(name)) name = fallbacks[0];
                item.RecordAction(name);
            }
            catch { }
        }

        private static void Tick(object sender, EventArgs e)
        {
            try
            {
                // Stops counting once no input has been seen for 120 seconds (Frequency * 120
                // ticks). Otherwise each one-second tick adds one second to the active bound form.
                if (!enabled || Stopwatch.GetTimestamp() - lastInput > Stopwatch.Frequency * 120) return;
                var active = Form.ActiveForm;
                Binding item;
                if (active != null && bound.TryGetValue(active, out item)) item.Seconds();
            }
            catch { }
        }
    }
}
