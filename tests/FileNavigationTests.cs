/*
 * Tests Save As, view history and user calls through a ChipRunEngine and a VelnoRiaController
 * joined to the nested Console. Each test instance writes a bare run with barcode FILE-0001 into
 * its own folder, loads it into the engine and then hands the controller the engine and the
 * console; Dispose undoes this in reverse and deletes the folder. Views are tree nodes whose Tag
 * holds a ModuleInstance of a ChipRunSummaryView, and edits arrive through EventHub events or
 * SetDataAt on the manual SNP calls, read back by Value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Constants;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.Instrument;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    /// <summary>
    /// Save As, Back/Forward and edits with Undo/Redo through the engine and controller modules of the GUI program,
    /// joined as UIApplication joins them (the controller gets the engine and a console
    /// whose tree nodes carry the view instances).
    /// </summary>
    public class FileNavigationTests : IDisposable
    {
        /// <summary>
        /// Data name of the manual SNP calls; keys are "x,y" strings.
        /// </summary>
        private const string Call = "DATA::MANUAL SNP CALLS";
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "FileNavigationTests-" + Guid.NewGuid().ToString("N"));
        private readonly ChipRunEngine m_Engine = new ChipRunEngine();
        private readonly VelnoRiaController m_Controller = new VelnoRiaController();
        /// <summary>
        /// Console here is the nested class below, not System.Console.
        /// </summary>
        private readonly Console m_Console = new Console();

        public FileNavigationTests()
        {
            Directory.CreateDirectory(m_Folder);
            // A fresh control, not the singleton, writes the run.
            ChipRunControl control = new ChipRunControl();
            control.Barcode = "FILE-0001";
            Assert.True(control.WriteSerialization(Path.Combine(m_Folder, "ChipRun.bml")), control.ErrorString);
            m_Engine.InitializeEngine();
            string szError;
            // The engine holds an open file before the controller is given it.
            Assert.Equal(0, m_Engine.LoadFile(Path.Combine(m_Folder, "ChipRun.bml"), out szError));
            m_Controller.InitModule();
            m_Controller.AddEngineInterface(m_Engine);
            m_Controller.AddConsole(m_Console);
        }

        public void Dispose()
        {
            // The controller is released before the engine it was given.
            m_Controller.UninitModule();
            m_Engine.DeinitializeEngine();
            Directory.Delete(m_Folder, true);
        }

        // an analysed run of the instrument stand-in, edited and saved into a new folder, reopens there analysed
        [Fact]
        public void EditSavedUnderNewNameIsThereWhenReopened()
        {
            string szError;
            m_Engine.SetData(GlobalDataGroupNames.ANALYSIS_CONFIG_FILE, "", EngineAnalysisTests.ConfigFile());
            // A run written under the test folder replaces the file opened in the constructor.
            Assert.Equal(0, m_Engine.LoadFile(InstrumentRun.Write(new RunParameters(), Path.Combine(m_Folder, "run")), out szError));
            Assert.Equal(0, m_Engine.PerformAnalysis());
            // Manual call 1 is set at key 2,3, which must mark the file modified.
            Assert.Equal(0, m_Engine.SetDataAt(Call, "2,3", ChipRunEngine.GUID, 1));
            Assert.True(m_Engine.IsFileModified(null));
            string copy = Path.Combine(m_Folder, "saved", "ChipRun.bml");
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            // Saving under a new name and barcode clears the modified flag.
            Assert.Equal(0, m_Engine.SaveFileAs(copy, "FILE-0002"));
            Assert.False(m_Engine.IsFileModified(null));
            m_Engine.CloseFile();

            // The reopened copy is analysed, keeps the manual call and can be analysed again.
            Assert.Equal(0, m_Engine.LoadFile(copy, out szError));
            Assert.True(m_Engine.IsDataProcessed());
            object value;
            m_Engine.GetDataAt(Call, "2,3", ChipRunEngine.GUID, out value);
            Assert.Equal(1, value);
            Assert.Equal(0, m_Engine.PerformAnalysis());
        }

        [Fact]
        public void BackAndForwardReturnToTheViewsSeen()
        {
            TreeNode a = m_Console.AddView("Summary A");
            TreeNode b = m_Console.AddView("Summary B");
            m_Console.Select(a);
            // Each Select fires ViewChanging before the node changes, so selecting b records a in
            // the back history.
            m_Console.Select(b);

            Assert.Equal(ChipRunSummaryView.GUID, m_Controller.NavigationMemento.PeekBackState().Guid);
            m_Controller.NavigateBack();
            Assert.Same(a, m_Console.TreeView.SelectedNode);
            m_Controller.NavigateForward();
            Assert.Same(b, m_Console.TreeView.SelectedNode);
            // After Back and Forward, nothing remains ahead.
            Assert.Equal(0, m_Controller.NavigationMemento.CountForward);
        }

        [Fact]
        public void SelectionIsReflectedAndAnEditIsUndoneAndRedone()
        {
            // A view is selected so the calls below are made with a view active, unlike the last
            // one.
            m_Console.Select(m_Console.AddView("Summary A"));
            List<SelectionEventArgs> reflected = new List<SelectionEventArgs>();
            ChangeSelectionEvent onReflect = delegate(object sender, SelectionEventArgs ea) { reflected.Add(ea); };
            EventHub.AddHandler(FrameworkEvent.SelectionChangedReflect, onReflect);
            List<KeyData> keys = new List<KeyData> { new KeyData("2,3"), new KeyData("4,1") };
            // The controller reflects the selection back through the hub and keeps both keys under
            // the provider name.
            EventHub.Fire(this, FrameworkEvent.ChangeSelection, new SelectionEventArgs("Details", keys));
            Assert.Equal("Details", reflected[0].SelectionProvider);
            Assert.Equal(2, m_Controller.GetKeyHashtable("Details").Count);

            // Call 2 is applied to both selected keys.
            EventHub.Fire(this, FrameworkEvent.ChangeUserCall, new UserCallEventArgs(2, "MANUAL SNP CALLS") { Keys = keys });
            Assert.Equal(2, Value("4,1"));
            // One undo takes the call off both keys.
            m_Controller.UndoCall();
            Assert.Null(Value("4,1"));
            Assert.Null(Value("2,3"));
            m_Controller.UndoCall();
            m_Controller.RedoCall();
            Assert.Equal(2, Value("2,3"));
            EventHub.RemoveHandler(FrameworkEvent.SelectionChangedReflect, onReflect);

            // Redo to a time stamp takes the state it replays off the redo stack
            m_Controller.UndoCall();
            int redo = m_Controller.UndoMemento.CountRedo;
            // Redo to a time stamp removes exactly one entry from the redo stack.
            m_Controller.RedoCall(m_Controller.UndoMemento.PeekRedo().TimeStamp);
            Assert.Equal(redo - 1, m_Controller.UndoMemento.CountRedo);

            // a handler whose closure only the hub refers to is still called after a collection
            List<SelectionEventArgs> once = new List<SelectionEventArgs>();
            SubscribeOnce(once);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            EventHub.Fire(this, FrameworkEvent.ChangeSelection, new SelectionEventArgs("Details", keys));
            Assert.Single(once);

            // a call made while no view is selected is applied and leaves no undo recording open
            m_Console.Select(null);
            EventHub.Fire(this, FrameworkEvent.ChangeUserCall, new UserCallEventArgs(1, "MANUAL SNP CALLS") { Keys = keys });
            Assert.Equal(1, Value("4,1"));
            // Null here means no recording of undoable events was left open by the call above.
            Assert.Null(m_Engine.StopRecordingUndoableEvents());
        }

        // subscribed in a method of its own, so that nothing but the hub refers to the handler; it removes itself
        private static void SubscribeOnce(List<SelectionEventArgs> reflected)
        {
            // Declared null first so the delegate can refer to itself when it unsubscribes.
            ChangeSelectionEvent handler = null;
            handler = delegate(object sender, SelectionEventArgs ea)
            {
                reflected.Add(ea);
                EventHub.RemoveHandler(FrameworkEvent.SelectionChangedReflect, handler);
            };
            EventHub.AddHandler(FrameworkEvent.SelectionChangedReflect, handler);
        }

        private object Value(string szKey)
        {
            // Value is null when the key has no manual call.
            object value;
            m_Engine.GetDataAt(Call, szKey, ChipRunEngine.GUID, out value);
            return value;
        }

        // the console as the shell acts for these tests: a tree of view instances, ViewChanging fired before a selection
        private class Console : TestConsole
        {
            public TreeNode AddView(string szName)
            {
                // Adds a view without selecting it.
                TreeNode node = new TreeNode(szName);
                node.Tag = new ModuleInstance(Guid.NewGuid().ToString(), null, new ChipRunSummaryView());
                m_Tree.Nodes.Add(node);
                return node;
            }

            public void Select(TreeNode node)
            {
                // Fired before SelectedNode changes, so listeners still see the outgoing view.
                EventHub.Fire(this, FrameworkEvent.ViewChanging, EventArgs.Empty);
                m_Tree.SelectedNode = node;
            }

            /// <summary>
            /// Looks only at top-level nodes: the first whose text equals the name is selected the
            /// same way and 0 is returned; -1 if none matches.
            /// </summary>
            public override int ChangeTreeNode(string szTreeNodeName)
            {
                foreach (TreeNode node in m_Tree.Nodes)
                {
                    if (node.Text == szTreeNodeName)
                    {
                        Select(node);
                        return 0;
                    }
                }
                return -1;
            }
        }
    }
}
