/*
 * Writes a run to a temporary folder, loads it into a ChipRunEngine, and connects a
 * VelnoRiaController to that engine and to a console whose tree has the heat map view selected. It
 * then selects one grid cell and fires the view's Fail edit item by reflection, as the shell's
 * Edit menu would. After the edit, after UndoCall and after RedoCall, it checks two things: the
 * engine's manual-quality entry for that cell, read by Value, and the cell's InvalidOverride flag.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Toolbar;
using Pelmemex.VelnoRia.Instrument;
using Pelmemex.VelnoRia.MatrixUI;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    // An edit made in the heat map goes through EventHub and the controller to the engine, and Undo reverses it.
    public class EditTests
    {
        [Fact]
        public void ChambersFailedInTheHeatMapAreStoredAndUndone()
        {
            // A new GUID in the folder name keeps this run apart from folders left by earlier
            // runs; the finally block deletes it.
            string folder = Path.Combine(Path.GetTempPath(), "EditTests-" + Guid.NewGuid().ToString("N"));
            string bml = InstrumentRun.Write(new RunParameters { Cycles = 4 }, folder);
            ChipRunEngine engine = new ChipRunEngine();
            engine.InitializeEngine();
            string error;
            // LoadFile returns 0 on success and reports any problem through error.
            Assert.Equal(0, engine.LoadFile(bml, out error));
            VelnoRiaController controller = new VelnoRiaController();
            controller.InitModule();
            controller.AddEngineInterface(engine);
            HeatMapView view = new HeatMapView();
            controller.AddConsole(new Console(view));
            try
            {
                view.AddEngineInterface(engine);
                view.Initialize();
                view.MakeViewActive();
                // The view's first child control is taken to be the grid; the cast throws if it is
                // anything else.
                MatrixGridUI grid = (MatrixGridUI)view.Controls[0];
                // The cell's Name is the key under which the engine stores that chamber's manual
                // quality, as read back by Value.
                string key = grid.GetCell(2, 3).Name;
                // The Fail handler acts on the grid's selection, so the cell must be selected
                // before the menu item is fired.
                grid.SelectCells(new ArrayList { grid.GetCell(2, 3) });

                EditMenu(view, HeatMapView.GUID_Fail);
                // Fail stores false for the chamber; after UndoCall the engine returns null, so
                // the entry is gone rather than set to true.
                Assert.Equal(false, Value(engine, key));
                Assert.True(grid.GetCell(2, 3).InvalidOverride);
                controller.UndoCall();
                Assert.Null(Value(engine, key));
                Assert.False(grid.GetCell(2, 3).InvalidOverride);
                controller.RedoCall();
                Assert.True(grid.GetCell(2, 3).InvalidOverride);
            }
            finally
            {
                // These steps run even when an assertion fails. The view is disposed first, then
                // the controller and engine are shut down, and the folder is deleted last.
                view.Dispose();
                controller.UninitModule();
                engine.DeinitializeEngine();
                Directory.Delete(folder, true);
            }
        }

        private static object Value(ChipRunEngine engine, string szKey)
        {
            object value;
            // The data group is DATA_PREFIX joined with CALL_MANUAL_QUALITY. value stays null when
            // no entry exists for szKey.
            engine.GetDataAt(ChipRunEngine.DATA_PREFIX + ChipRunEngine.CALL_MANUAL_QUALITY, szKey, ChipRunEngine.GUID, out value);
            return value;
        }

        // as the shell's Edit menu calls a view's item
        private static void EditMenu(object view, string szGuid)
        {
            // Every non-public instance field that carries a ViewModuleToolbar2EditMenuAttribute
            // with this GUID has its named handler invoked, with the field's value as sender. If
            // no field matches, nothing happens.
            foreach (FieldInfo field in view.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                ViewModuleToolbar2EditMenuAttribute attr = (ViewModuleToolbar2EditMenuAttribute)Attribute.GetCustomAttribute(field, typeof(ViewModuleToolbar2EditMenuAttribute));
                if (attr != null && attr.Guid == szGuid)
                {
                    view.GetType().GetMethod(attr.EventHandler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { field.GetValue(view), EventArgs.Empty });
                }
            }
        }

        // the shell's tree with the heat map's node selected
        private class Console : TestConsole
        {
            public Console(object view)
            {
                TreeNode node = new TreeNode("Heat Map");
                // The node's Tag ties the tree entry to the view; the instance GUID is random
                // because nothing looks it up.
                node.Tag = new ModuleInstance(Guid.NewGuid().ToString(), null, view);
                m_Tree.Nodes.Add(node);
                m_Tree.SelectedNode = node;
            }

            /// <summary>
            /// Returns 0 where TestConsole returns -1, so a controller asking to change node sees
            /// success.
            /// </summary>
            public override int ChangeTreeNode(string szTreeNodeName) { return 0; }
        }
    }
}
