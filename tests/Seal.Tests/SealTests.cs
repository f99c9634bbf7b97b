/*
 * Unit tests for the shared library: settings files in plain and encrypted form with a fallback
 * reader, a logger that filters by level and caps file size, a translator with named groups, an
 * ordered tree with deep cloning, a URL-safe Base64 encoder, form post content and a phased
 * message worker. xUnit builds a new instance for each test, so each test gets its own temporary
 * directory, which Dispose deletes. The Worker subclass records each phase hook it enters. The
 * worker tests compare this exact call list, which shows the start/execute/exit order of the
 * Previous, Work and Exit phases and of the step functions chained through setNextStep.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Seal.Collections;
using Seal.DesignPattern;
using Seal.General;
using Seal.Slogger;
using Seal.STranslator;
using SsSettings;
using Xunit;

/// <summary>
/// Name's default value lets the tests tell when loading fell back to a fresh object.
/// </summary>
public class SettingData
{
    public string Name { get; set; } = "default";
    public int Count { get; set; }
}

public class SealTests : IDisposable
{
    /// <summary>
    /// The name is unique per test instance, so tests never share files.
    /// </summary>
    private readonly string Dir = Path.Combine(Path.GetTempPath(), "sealtests_" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
    }

    [Fact]
    public void SettingsRoundTripAndBadFile()
    {
        string file = Path.Combine(Dir, "sub", "addin.local");
        // The file and its "sub" directory do not exist yet. Loading gives defaults and sets
        // ErrorMessage, and Write still succeeds and creates the path.
        var missing = new SsSettings<SettingData>(file);
        Assert.Equal("default", missing.Data.Name);
        Assert.NotNull(missing.ErrorMessage);

        missing.Data.Name = "saved";
        missing.Data.Count = 3;
        Assert.True(missing.Write());
        var loaded = new SsSettings<SettingData>(file);
        Assert.Equal(("saved", 3), (loaded.Data.Name, loaded.Data.Count));

        File.WriteAllText(file, "<not xml");
        // A file that cannot be parsed makes Read return false and resets Data to defaults.
        Assert.False(loaded.Read());
        Assert.Equal("default", loaded.Data.Name);
        Assert.NotNull(new SsSettings<SettingData>(file).ErrorMessage);
    }

    [Fact]
    public void EncryptedSettingsRoundTripAndFallback()
    {
        string file = Path.Combine(Dir, "node.external");
        var settings = new SsEncryptSettings<SettingData>(file, null);
        settings.Data.Name = "secret-name";
        Assert.True(settings.Write());
        string disk = File.ReadAllText(file);
        // Neither the stored value nor the type name appears in plain text on disk.
        Assert.DoesNotContain("secret-name", disk);
        Assert.DoesNotContain("SettingData", disk);
        Assert.Equal("secret-name", new SsEncryptSettings<SettingData>(file, null).Data.Name);

        // A plain file is not readable as encrypted; the fallback reader gets its text.
        File.WriteAllText(file, "plain");
        Assert.Equal("default", new SsEncryptSettings<SettingData>(file, null).Data.Name);
        Assert.Equal("plain", new SsEncryptSettings<SettingData>(file, text => new SettingData { Name = text }).Data.Name);
    }

    [Fact]
    public void LoggerFiltersLevelsAndCapsSize()
    {
        Directory.CreateDirectory(Dir);
        string file = Path.Combine(Dir, "test.log");
        // At warning level, only warnings and more severe levels are written. The trace and debug
        // calls below leave no line.
        var logger = new SscLogger(new SscLimitLogFileAdapter(file, 300, 600)) { LogLevel = ELogLevel.ELOG_WARNING };
        // A newline inside a message becomes a space. The caller's member, file and line number
        // are added to the message field, as "File.cs:12".
        logger.put("critical\nline", ELogLevel.ELOG_CRITICAL, "Member", @"C:\src\File.cs", 12);
        logger.put("warning", ELogLevel.ELOG_WARNING);
        logger.traceLog("trace");
        logger.debugLog("debug");
        var lines = File.ReadAllLines(file);
        Assert.Equal(2, lines.Length);
        // Each line has three tab-separated fields: a timestamp, the level name and the message.
        var parts = lines[0].Split('\t');
        Assert.True(DateTime.TryParseExact(parts[0], "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out _));
        Assert.Equal("ELOG_CRITICAL", parts[1]);
        Assert.StartsWith("critical line", parts[2]);
        Assert.Contains("File.cs:12", parts[2]);
        Assert.Equal("ELOG_WARNING", lines[1].Split('\t')[1]);

        // Forty errors overflow the 600-byte cap. The newest message is kept, and each line left
        // still has all three fields, so no line is left cut in half.
        for (int i = 0; i < 40; i++) logger.errorLog("message " + i);
        Assert.True(new FileInfo(file).Length <= 600);
        lines = File.ReadAllLines(file);
        Assert.EndsWith("message 39", lines.Last());
        Assert.All(lines, l => Assert.Equal(3, l.Split('\t').Length));
    }

    [Fact]
    public void TranslatorUsesGroupStackThenGlobalThenInput()
    {
        const string xml = "<translations><text source=\"OK\">了解</text><text source=\"Cancel\">取消</text>" +
            "<group name=\"FormA\"><text source=\"OK\">はい</text><text source=\"Title\">題</text></group>" +
            "<group name=\"Ribbons\"><text source=\"Filter\">フィルター</text></group></translations>";
        var tr = new XmlTranslator(Reader(xml));
        // Include merges entries from another file. A broken file returns false and keeps what was
        // loaded before.
        Assert.True(tr.Include(Reader("<translations><text source=\"Help\">ヘルプ</text></translations>")));
        Assert.False(tr.Include(Reader("<broken")));
        tr.endGroup(); // unmatched: no harm
        Assert.Equal("了解", tr.tr("OK"));
        tr.beginGroup("FormA");
        Assert.Equal("はい", tr.tr("OK"));
        tr.beginGroup("Ribbons");
        // With "Ribbons" opened over "FormA", "OK" gives the global text and not FormA's. Lookup
        // tries only the innermost group and then the global entries.
        Assert.Equal(("フィルター", "了解"), (tr.tr("Filter"), tr.tr("OK")));
        tr.endGroup();
        // Once "Ribbons" is closed, FormA is the innermost group again. "Help" comes from the
        // included file. Unknown text comes back unchanged.
        Assert.Equal(("はい", "ヘルプ", "Unknown"), (tr.tr("OK"), tr.tr("Help"), tr.tr("Unknown")));

        var panel = new Panel { Text = "Title" };
        var button = new Button { Text = "Cancel" };
        var box = new TextBox { Text = "OK" };
        panel.Controls.Add(new GroupBox { Controls = { button, box } });
        // tr_controls also walks nested controls, here the GroupBox's children. It translates the
        // panel and the button but leaves the TextBox's text as it is.
        tr.tr_controls(panel);
        Assert.Equal(("題", "取消", "OK"), (panel.Text, button.Text, box.Text));
        tr.endGroup();
        Assert.Equal("了解", tr.tr("OK"));
    }

    /// <summary>
    /// Wraps a string as a UTF-8 stream for the translator.
    /// </summary>
    private static StreamReader Reader(string text) => new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));

    /// <summary>
    /// Payload implements ICloneable, so the tree's Clone gives the copy its own Value, as checked
    /// below.
    /// </summary>
    private class Payload : ICloneable
    {
        public string Text;
        public object Clone() => new Payload { Text = Text };
    }

    [Fact]
    public void TreeKeepsInsertionOrderAndClonesDeeply()
    {
        var root = new STreeElement("root");
        var a = new STreeElement("a") { Value = new Payload { Text = "a" } };
        var b = new STreeElement("b");
        root.Add(a);
        root.Add(b);
        a.Add(new STreeElement("a1"));
        Assert.Same(a, root.FirstChild);
        // BottomItem and index 0 both give the first child added, so insertion order is kept.
        Assert.Same(a, root.ChildElements.BottomItem);
        Assert.Same(a, root.ChildElements[0]);
        Assert.Same(b, a.NextSibling);
        Assert.Null(b.NextSibling);
        Assert.Null(root.NextSibling);
        Assert.True(a.HasChild);
        Assert.False(b.HasChild);

        // Clone copies the children recursively. Adding a child to the copy or changing its Value
        // leaves the original unchanged.
        var copy = (STreeElement)root.Clone();
        var copyA = copy.FirstChild;
        Assert.NotSame(a, copyA);
        Assert.Equal(new[] { "a", "b" }, copy.ChildElements.Select(c => c.Name));
        Assert.Equal("a1", copyA.FirstChild.Name);
        Assert.NotSame(a.Value, copyA.Value);
        ((Payload)copyA.Value).Text = "changed";
        copyA.Add(new STreeElement("a2"));
        Assert.Equal("a", ((Payload)a.Value).Text);
        Assert.Equal(1, a.ChildElements.Count);
    }

    [Theory]
    [InlineData("")]
    [InlineData("user@example.com")]
    [InlineData("受信トレイ/サブ?>>")]
    public void EncoderRoundTripsUrlSafe(string text)
    {
        var encoder = new Base64UrlEncoder();
        string encoded = encoder.Encode(text);
        // The encoded text has no '+', '/' or '=' padding, and even the empty string round-trips.
        Assert.DoesNotContain(encoded, c => c == '+' || c == '/' || c == '=');
        Assert.Equal(text, encoder.Decode(encoded));
    }

    [Theory]
    [InlineData("abc$")]
    [InlineData("a")]
    [InlineData("ab+/")]
    [InlineData("_w")] // bytes that are not UTF-8
    public void EncoderRejectsBadInput(string text)
    {
        // The inputs are a character outside the alphabet, a length that no Base64 text can have,
        // and the standard alphabet's '+' and '/'.
        Assert.Throws<FormatException>(() => new Base64UrlEncoder().Decode(text));
    }

    [Fact]
    public async System.Threading.Tasks.Task PostContentNamesFieldsByParameter()
    {
        string value = "x y&z";
        // Each lambda's parameter name becomes the field name, and the values are form-encoded, so
        // the space becomes '+' and '&' becomes "%26".
        var content = Common.CreatePostContent(oem => "Maker", code => value, last_date => 5);
        Assert.Equal("oem=Maker&code=x+y%26z&last_date=5", await content.ReadAsStringAsync());
    }

    private class Worker : MessageWorker
    {
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Items and Done feed the total and processed volumes, and Step stops when they are equal.
        /// </summary>
        public int Items = 2, Done;
        public Action OnStep, OnPreviousExecute;

        public Worker(bool terminated) { Terminated = terminated; }
        public void RequestExit() { AbortExit(); }
        public override int getTotalVolume() => Items;
        public override int getProcessedVolume() => Done;
        /// <summary>
        /// The result is set to SUCCESS early so that ExitExit can turn a cancel into CANCELLED.
        /// </summary>
        protected override void PreviousStart() { Calls.Add("PreviousStart"); WorkerResult = EWorkerResult.SUCCESS; }
        protected override void PreviousExecute() { Calls.Add("PreviousExecute"); OnPreviousExecute?.Invoke(); }
        protected override void PreviousExit() { Calls.Add("PreviousExit"); }
        protected override void WorkStart() { Calls.Add("WorkStart"); }
        /// <summary>
        /// WorkExecute chains Step as the next step, and Step repeats until it sets the next step
        /// to null.
        /// </summary>
        protected override void WorkExecute() { Calls.Add("WorkExecute"); setNextStep(Step); }
        protected override void WorkExit() { Calls.Add("WorkExit"); }
        protected override void ExitStart() { Calls.Add("ExitStart"); }
        protected override void ExitExecute() { Calls.Add("ExitExecute"); }
        protected override void ExitExit()
        {
            Calls.Add("ExitExit");
            // A cancel changes the result only while it is still SUCCESS.
            if (WorkerResult == EWorkerResult.SUCCESS && Canceled) WorkerResult = EWorkerResult.CANCELLED;
        }
        private void Step()
        {
            Calls.Add("Step");
            OnStep?.Invoke();
            // With Items = 2, Step runs three times: Done goes from 0 to 1, then from 1 to 2, and
            // the third call sees Done == Items and ends the chain.
            if (Terminated || Done == Items) { setNextStep(null); return; }
            Done++;
        }
    }

    private static readonly string[] Before = { "PreviousStart", "PreviousExecute", "PreviousExit", "WorkStart", "WorkExecute" };
    private static readonly string[] Exit = { "ExitStart", "ExitExecute", "ExitExit" };

    [Fact]
    public void WorkerRunsPhasesInOrderAndStepsUntilNull()
    {
        var worker = new Worker(false);
        worker.Run();
        Assert.Equal(Before.Concat(new[] { "Step", "Step", "Step", "WorkExit" }).Concat(Exit), worker.Calls);
        Assert.Equal((true, EWorkerResult.SUCCESS, 2), (worker.Finished, worker.WorkerResult, worker.Done));
        // Execute returns false once the worker has finished.
        Assert.False(worker.Execute());
    }

    [Fact]
    public void TerminatedWorkerStillRunsEveryPhase()
    {
        var worker = new Worker(true);
        worker.Run();
        // Terminated from the start, Step runs once and ends at once with Done still 0. WorkExit
        // and every exit phase still run.
        Assert.Equal(Before.Concat(new[] { "Step", "WorkExit" }).Concat(Exit), worker.Calls);
        Assert.Equal(0, worker.Done);
    }

    [Fact]
    public void ExitRequestsJumpToExitPhaseWithoutTouchingResult()
    {
        var early = new Worker(false);
        // Asking to exit during PreviousExecute skips PreviousExit and the whole Work phase but
        // runs all exit phases, and the result stays SUCCESS.
        early.OnPreviousExecute = early.RequestExit;
        early.Run();
        Assert.Equal(new[] { "PreviousStart", "PreviousExecute" }.Concat(Exit), early.Calls);
        Assert.Equal(EWorkerResult.SUCCESS, early.WorkerResult);

        var failing = new Worker(false);
        // An exception thrown in a step skips WorkExit and goes straight to the exit phases.
        failing.OnStep = () => throw new InvalidOperationException();
        failing.Run();
        Assert.Equal(Before.Concat(new[] { "Step" }).Concat(Exit), failing.Calls);
    }

    [Fact]
    public void CancelEndsStepsAndMarksResult()
    {
        var worker = new Worker(false) { Items = 100 };
        // The first Step raises Done to 1, and the second cancels. Cancel also sets Terminated, so
        // that same Step ends the chain. WorkExit is skipped, and ExitExit turns SUCCESS into
        // CANCELLED.
        worker.OnStep = () => { if (worker.Done == 1) worker.Cancel(); };
        worker.Run();
        Assert.Equal(Before.Concat(new[] { "Step", "Step" }).Concat(Exit), worker.Calls);
        Assert.True(worker.Canceled && worker.Terminated);
        Assert.Equal(EWorkerResult.CANCELLED, worker.WorkerResult);
    }
}
