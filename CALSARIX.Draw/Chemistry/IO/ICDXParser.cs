/*
 * Holds the shared state for a CDX reader: the file name given to the constructor, a few document
 * header values, a color list, fonts keyed by uint, and lists of parsed objects such as graphics,
 * fragments, texts, reactions and bioshapes. Subclasses override Parse to read the file and use
 * the ReadFragment, ReadBond and ReadNode hooks to fill these collections. Callers then read
 * Colors and Fonts. The base versions do no reading: Parse reports success, both ReadFragment
 * overloads return null, and ReadBond and ReadNode do nothing, so nothing here ever adds to a
 * collection.
 */
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// ChemDraw（*.CDXファイル）のビルトインパーサーのための基底パーサークラスです。
    /// </summary>
    abstract class ICDXParser
    {
        /// <summary>
        /// Set once by the constructor; the base class never opens or reads this file itself.
        /// </summary>
        protected string fileName;
        protected string programName;
        protected string documentName;
        /// <summary>
        /// windowSize is stored as a Point rather than a Size, so its X and Y hold the two extents.
        /// </summary>
        protected Point windowPosition;
        protected Point windowSize;
        protected int bondLength;

        /// <summary>
        /// CDXPropertyオブジェクトのBinary値に挿入するための複数のカラーコードを取得します。
        /// </summary>
        internal ReadOnlyCollection<Color> Colors
        {
            get
            {
                // AsReadOnly wraps the live list instead of copying it. Colors the parser adds
                // later therefore show up through a collection obtained earlier, while callers
                // cannot add or remove entries.
                return colors.AsReadOnly();
            }
        }
        /// <summary>
        /// Starts empty and only subclasses fill it, so Colors yields an empty collection before
        /// parsing.
        /// </summary>
        protected List<Color> colors = new List<Color>();

        /// <summary>
        /// CDXPropertyオブジェクトのBinary値に挿入するための複数のテキストフォントフォントを取得します。
        /// </summary>
        internal Dictionary<uint, Font> Fonts { get { return fonts; } }
        /// <summary>
        /// Unlike Colors, Fonts hands out this dictionary itself, so callers can change it. Calling
        /// Add with a uint key already present throws, while the indexer replaces the entry.
        /// </summary>
        protected Dictionary<uint, Font> fonts = new Dictionary<uint, Font>();

        /// <summary>
        /// CDXGraphicオブジェクトのためのリストオブジェクトのプロパティです。
        /// </summary>
        protected List<CDXGraphic> graphics = new List<CDXGraphic>();

        /// <summary>
        /// CDXFragmentオブジェクトのためのリストオブジェクトのプロパティです。
        /// </summary>
        protected List<CDXObject> fragments = new List<CDXObject>();

        /// <summary>
        /// CDXAltGroupオブジェクトのためのリストオブジェクトのプロパティです。
        /// </summary>
        protected List<CDXAltGroup> altGroups = new List<CDXAltGroup>();

        /// <summary>
        /// CDXRLogicオブジェクトのためのリストオブジェクトのプロパティです。
        /// </summary>
        protected List<CDXRLogic> rLogics = new List<CDXRLogic>();

        /// <summary>
        /// CDXChemicalPropertyオブジェクトのためのリストオブジェクトのプロパティです。
        /// </summary>
        protected List<CDXChemicalProperty> chemicalProperties = new List<CDXChemicalProperty>();

        /// <summary>
        /// CDXEmbeddedObjectオブジェクトのためのリストオブジェクトのプロパティです。
        /// </summary>
        protected List<CDXEmbeddedObject> embObjects = new List<CDXEmbeddedObject>();

        /// <summary>
        /// CDXTextオブジェクトのためのリストオブジェクトのプロパティです。
        /// </summary>
        protected List<CDXText> texts = new List<CDXText>();

        /// <summary>
        /// CDXBracketGroupオブジェクトのためのリストオブジェクトのプロパティです。
        /// </summary>
        protected List<CDXBracketGroup> bracketGroups = new List<CDXBracketGroup>();

        /// <summary>
        /// CDXReactionオブジェクトのためのリストオブジェクトのプロパティです。
        /// </summary>
        protected List<CDXReaction> reactions = new List<CDXReaction>();

        /// <summary>
        /// CDXGeometryオブジェクトのためのリストオブジェクトのプロパティです。
        /// </summary>
        protected List<CDXGeometry> geometries = new List<CDXGeometry>();

        /// <summary>
        /// CDXBioshapeオブジェクトのためのリストオブジェクトのプロパティです。
        /// </summary>
        protected List<CDXBioshape> bioshapes = new List<CDXBioshape>();

        /// <summary>
        /// 基底コンストラクタです。
        /// </summary>
        public ICDXParser(string fileName)
        {
            // The name is stored unchecked: null or a missing file is accepted here and only
            // matters when a subclass reads it.
            this.fileName = fileName;
        }

        /// <summary>
        /// パーサーを実行します。
        /// </summary>
        /// <returns>成功でtrue</returns>
        internal virtual bool Parse()
        {
            // A subclass that does not override Parse reports success while every collection is
            // still empty.
            return true;
        }

        /// <summary>
        /// フラグメントオブジェクトを読み込みます。
        /// </summary>
        /// <param name="binaryReader">メモリーストリーム</param>
        protected virtual CDXFragment ReadFragment(BinaryReader binaryReader)
        {
            // Callers of the base version get null, so any code that uses the result must check
            // it.
            return null;
        }

        /// <summary>
        /// フラグメントオブジェクトを読み込みます。
        /// </summary>
        /// <param name="binaryReader">メモリーストリーム</param>
        /// <param name="parentid">親オブジェクトのID</param>
        /// <param name="groupType">グループオブジェクトタイプ</param>
        protected virtual CDXFragment ReadFragment(BinaryReader binaryReader, uint parentid, CDXGroupType groupType)
        {
            // parentid and groupType let an override tie a nested fragment to its parent object
            // and group kind; the base version ignores both and also returns null.
            return null;
        }

        /// <summary>
        /// 結合オブジェクトを読み込みます。
        /// </summary>
        /// <param name="binaryReader">メモリーストリーム</param>
        /// <param name="fragment">フラグメントオブジェクト</param>
        protected virtual void ReadBond(BinaryReader binaryReader, CDXFragment fragment)
        {

        }

        /// <summary>
        /// 原子ノードオブジェクトを読み込みます。
        /// </summary>
        /// <param name="binaryReader">メモリーストリーム</param>
        /// <param name="fragment">フラグメントオブジェクト</param>
        protected virtual void ReadNode(BinaryReader binaryReader, CDXFragment fragment)
        {

        }

    }
}
