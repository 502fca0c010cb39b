/*
 * Lets the user drag a block reference with the cursor until a point is picked. Jig builds the jig
 * and passes it to the active editor's Drag, which calls Sampler to read the cursor point into
 * m_pozicija and then Update to move the block there. Sampler and Update share only that stored
 * position.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace ZKada
{
    /// <summary>
    /// Bloko tempimas: blokas juda paskui žymeklį, kol nurodomas taškas.
    /// </summary>
    public partial class BlockMovingJig : EntityJig
    {
        private Point3d m_pozicija;
        private readonly string m_zinute;

        public BlockMovingJig(BlockReference blockRef, string message) : base(blockRef)
        {
            m_pozicija = blockRef.Position;
            m_zinute = message;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            var opts = new JigPromptPointOptions(m_zinute)
            {
                UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted
            };
            PromptPointResult res = prompts.AcquirePoint(opts);
            // Any status other than OK cancels the drag. That includes Enter, which
            // NullResponseAccepted allows through as a null response, so Jig then returns false.
            if (res.Status != PromptStatus.OK) return SamplerStatus.Cancel;
            m_pozicija = res.Value;
            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            ((BlockReference)Entity).Position = m_pozicija;
            return true;
        }

        /// <summary>
        /// Tempia bloką; true, kai nurodytas taškas, false – Enter arba atšaukus.
        /// </summary>
        public static bool Jig(BlockReference blockRef, string message)
        {
            var jig = new BlockMovingJig(blockRef, message);
            PromptResult res = Application.DocumentManager.MdiActiveDocument.Editor.Drag(jig);
            return res.Status == PromptStatus.OK;
        }
    }
}
