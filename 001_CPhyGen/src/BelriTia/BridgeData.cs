/*
 * Holds two serializable records for DSC compression. DSCImage carries a compressed picture's
 * chunk bytes, its parameter buffer and the picture and slice dimensions. DSCConfig carries a
 * named set of encoder choices and the path of a text configuration file. The copy constructors
 * and IsEqual let callers duplicate and compare these records. ParseConfigForSetting reads one
 * integer setting from the text file, following INCLUDE lines into other files.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization;

namespace BelriTia
{
    [Serializable]
    public class DSCImage
    {
        public byte[] chunkData = null;
        public int chunkCnt = 0;
        public byte[] ppsBuf = new byte[128];
        public int bitsPerComponent;
        public bool blockPredEnable;
        public bool convertRGB;
        public bool enable422;
        public bool vbrEnable;
        public int  bitsPerPixel;
        public int  picHeight;
        public int  picWidth;
        public int  sliceHeight;
        public int  sliceWidth;
        public int  chunkSize;
        public int  chunksPerLine;
        public DSCImage(DSCImage dscImage)
        {
            // When the source has no parameter buffer, the new object keeps its own default
            // 128-byte array rather than becoming null.
            if (dscImage.ppsBuf != null)
            {
                ppsBuf = new byte[dscImage.ppsBuf.Length];
                Array.Copy(dscImage.ppsBuf, 0, ppsBuf, 0, ppsBuf.Length);
            }
            if (dscImage.chunkData != null)
            {
                // Copies the array contents so the two objects share no chunk data.
                chunkData = new byte[dscImage.chunkData.Length];
                Array.Copy(dscImage.chunkData, 0, chunkData, 0, chunkData.Length);
            }
            this.chunkCnt = dscImage.chunkCnt;
            this.bitsPerComponent = dscImage.bitsPerComponent;
            this.blockPredEnable = dscImage.blockPredEnable;
            this.convertRGB = dscImage.convertRGB;
            this.enable422 = dscImage.enable422;
            this.vbrEnable = dscImage.vbrEnable;
            this.bitsPerPixel = dscImage.bitsPerPixel;
            this.picHeight = dscImage.picHeight;
            this.picWidth = dscImage.picWidth;
            this.sliceHeight = dscImage.sliceHeight;
            this.sliceWidth = dscImage.sliceWidth;
            this.chunkSize = dscImage.chunkSize;
            this.chunksPerLine = dscImage.chunksPerLine;
        }
        public DSCImage()
        {

        }
    }
    [Serializable]
    public class DSCConfig
    {
        public int sliceWidth;
        public int sliceHeight = 8;
        public bool enable422;
        public bool useYUVInput;
        public bool useBlockPrediction = true;
        /// <summary>
        /// Lets data serialized without this field still deserialize; such objects get false,
        /// because field initializers are not run during deserialization.
        /// </summary>
        [OptionalField(VersionAdded=2)]
        public bool oneChunkPerPacket = false;
        public string name;
        public string configFn = "";
        public DSCConfig()
        {
        }
        public DSCConfig(DSCConfig config)
        {
            this.name = config.name;
            this.configFn = config.configFn;
            this.sliceWidth = config.sliceWidth;
            this.sliceHeight = config.sliceHeight;
            this.enable422 = config.enable422;
            this.useYUVInput = config.useYUVInput;
            this.useBlockPrediction = config.useBlockPrediction;
            this.oneChunkPerPacket = config.oneChunkPerPacket;
        }
        public bool IsEqual(DSCConfig config)
        {
            // Compares file paths without regard to case and ignores name, so two configs with
            // different names can be equal.
            if (String.Compare(this.configFn, config.configFn, true) != 0)
                return false;
            if (this.sliceWidth != config.sliceWidth)
                return false;
            if (this.sliceHeight != config.sliceHeight)
                return false;
            if (this.enable422 != config.enable422)
                return false;
            if (this.useYUVInput != config.useYUVInput)
                return false;
            if (this.useBlockPrediction != config.useBlockPrediction)
                return false;
            if (this.oneChunkPerPacket != config.oneChunkPerPacket)
                return false;
            return true;
        }
        public override string ToString()
        {
            // The display text is name, which may be null.
            return name;
        }
        public bool ParseConfigForSetting(string settingName, bool setErr, ref int settingVal)
        {
            return ParseConfigForSetting(this.configFn, settingName, setErr, ref settingVal);
        }
        public bool ParseConfigForSetting(string fn, string settingName, bool setErr, ref int settingVal)
        {
            // Resets the output first, so settingVal is 0 whenever the setting is not found.
            settingVal = 0;
            int intVal = 0;
            bool settingFound = false;
            if (!File.Exists(fn))
                return setErr && ERR.RErr(-105, "Can't open DSC compression config file: " + fn) == 0;
            string[] lines = FileIO.SplitFileByLine(fn);
            if (lines != null)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    string tempStr = lines[i];
                    var tokens = FileIO.SplitLineIntoTokens(tempStr, true);

                    // Following gets rid of comments and blank lines
                    if (tokens == null || (tokens.Length == 0))
                    {
                        continue;
                    }
                    // The first token is upper-cased before matching, so settingName must be given
                    // in upper case to match.
                    string tokenStr = tokens[0].Trim().ToUpper();
                    if (tokenStr == "INCLUDE")
                    {
                        // The included path is passed as written, and its own misses are not
                        // reported because setErr is false.
                        if ((tokens.Length > 1) && ParseConfigForSetting(tokens[1], settingName, false, ref intVal))
                        {
                            settingVal = intVal;
                            settingFound = true;
                        }
                    }
                    else if (tokenStr == settingName)
                    {
                        if ((tokens.Length > 1) && Util.ParseInt(tokens[1], ref intVal))
                        {
                            // The loop continues after a match, so a later line or include for the
                            // same setting overrides an earlier one.
                            settingVal = intVal;
                            settingFound = true;
                        }
                    }
                }
            }
            // Only the top-level call reports the final miss; included files are searched
            // without reporting their own miss.
            if (!settingFound && setErr)
            {
                ERR.RErr(-1, String.Format("Can't find setting ({0}) in DSC configuration file {1}", settingName, fn));
            }
            return settingFound;
        }
    }
}
