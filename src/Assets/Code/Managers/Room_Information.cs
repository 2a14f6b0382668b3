/*
 * Describes one room read from an XML node. It stores the given id and copies the type, file and
 * label attributes; for rooms of type "Place" it also parses a default location through
 * Vector.FromString. The fields are serialized for the Unity inspector and exposed through
 * read-only properties. ToString lists them on separate lines for logging.
 */
using System;
using System.Xml.XPath;
using static Assets.Code.Auxiliary.Util;
using UnityEngine;

namespace Assets.Code.Managers
{
    [Serializable]
    public class Room_Information
    {
        [SerializeField]
        private int _id;

        [SerializeField]
        private string _type;

        [SerializeField]
        private string _file;

        [SerializeField]
        private string _label;

        [SerializeField]
        private Vector2 _defaultLocation;

        private const string TYPE_KEY = "type";
        private const string FILE_KEY = "file";
        private const string LABEL_KEY = "label";
        private const string DEFAULT_LOCACTION_KEY = "defaultLocaction";

        /// <summary>
        /// Attributes are read with an empty namespace URI. XPathNavigator.GetAttribute returns an
        /// empty string for a missing attribute, so an absent type, file or label becomes "".
        /// </summary>
        public Room_Information(XPathNavigator xNode, int id)
        {
            _id = id;
            _type = xNode.GetAttribute(TYPE_KEY, "");
            _file = xNode.GetAttribute(FILE_KEY, "");
            _label = xNode.GetAttribute(LABEL_KEY, "");

            // The comparison is exact and case-sensitive. Only "Place" rooms read a location;
            // every other type keeps the default Vector2 of (0, 0).
            if (_type == "Place")
            {
                _defaultLocation = Vector.FromString(xNode.GetAttribute(DEFAULT_LOCACTION_KEY, ""));
                return;
            }
        }

        public int ID
        {
            get { return _id; }
        }

        public string Type
        {
            get { return _type; }
        }

        public string File
        {
            get { return _file; }
        }

        public string Label
        {
            get { return _label; }
        }

        public Vector2 DefaultLocation
        {
            get { return _defaultLocation; }
        }

        /// <summary>
        /// Each field appears on its own line after the base type name.
        /// </summary>
        public override string ToString()
        {
            return
            base.ToString()
            + "\nID = " + _id
            + "\nType = " + _type
            + "\nFile = " + _file
            + "\nLabel = " + _label
            + "\nDefault Location = " + _defaultLocation;
        }
    }
}
