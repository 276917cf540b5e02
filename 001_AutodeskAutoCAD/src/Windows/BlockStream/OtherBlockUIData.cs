/*
 * Keeps the title and empty-palette prompt of the other-drawing view in step with its block data
 * source. On each update it picks a prompt from whether the source file exists and whether it is
 * the first update, then sets a path-hint title only for an existing file.
 */
using System;
using System.Text;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// the UI Data for other drawing files and web addresses
    /// </summary>

    public class OtherBlockUIData : BlockUIData
    {
        /// <summary>
        /// if the block is the first block ever loaded in the current block palette,
        /// the same block will be loaded as default.
        /// </summary>
        bool isFirstLoad = true;

        public OtherBlockUIData(BlockDataSource src) : base(src)
        {
            // Starts with the default title and prompt until the first update.
            this.BlockUIType = BlockUITypeEnum.kOther;
            Title = ResxResource.GetString("BP_OtherDrawingTitle");
            EmptyPromptString = ResxResource.GetString("BP_OtherPromptString2");
        }

        protected override void dataWasUpdatedHandle(BlockDataSource src)
        {
            base.dataWasUpdatedHandle(src);
            string filename = src.DataSourceUrl;
            if (!string.IsNullOrEmpty(filename) && !System.IO.File.Exists(filename))
            {
                string loaded = Autodesk.AutoCAD.Internal.BlockStreamUtils.getBlockNavigateFile();
                // The case-insensitive match means "C:\A.dwg" equals "c:\a.dwg"; only this
                // first-update match gets PromptString3.
                if (isFirstLoad && string.Equals(loaded, filename, StringComparison.InvariantCultureIgnoreCase))
                {
                    EmptyPromptString = ResxResource.GetString("BP_OtherPromptString3") + "\n" + filename + "\n" + ResxResource.GetString("BP_OtherPromptString2");
                }
                else
                {
                    EmptyPromptString = ResxResource.GetString("BP_OtherPromptString1") + "\n" + filename + "\n" + ResxResource.GetString("BP_OtherPromptString2");
                }
            }
            else
            {
                // An empty name or existing file gets the plain prompt.
                EmptyPromptString = ResxResource.GetString("BP_OtherPromptString2");
            }

            if (!string.IsNullOrEmpty(filename) && System.IO.File.Exists(filename))
            {
                Title = BlockUIData.buildUITitle(ResxResource.GetString("BP_OtherDrawing_Path_Hint"), filename);
            }
            else
            {
                Title = ResxResource.GetString("BP_OtherDrawingTitle");
            }
            // Cleared after every update, so later missing files always use PromptString1.
            isFirstLoad = false;
        }
    }
}
