/*
 * Parses a byte array holding one BER-encoded ASN.1 element into a tree of ASN1 objects, then
 * answers queries about each element's class, tag, form, lengths and bytes. Parse copies the input
 * once, and every descendant built by ParseNextChild and ParseChildren keeps offsets into that
 * shared copy, so no value bytes are copied until ValueData or EncodedData is read. Navigation
 * members such as the indexers, FirstChild, FindPath and the enumerator return a shared static
 * null instance rather than null, and the properties on it answer with empty defaults, so lookups
 * can be chained without checks. Only a root object, one without a parent, can be parsed or
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

namespace VelteTo
{
    /// <summary>
    /// Enumerating an element yields its direct children in encoded order, not deeper descendants,
    /// and an element with no parsed children yields nothing.
    /// </summary>
    class ASN1 : IEnumerable
    {
        /// <summary>
        /// The four values, 0 to 3, line up with the top two bits of the tag byte, which
        /// ParseTagByte casts straight into this type.
        /// </summary>
        public enum ClassType
        {
            Universal,
            Application,
            Context,
            Private
        };

        /// <summary>
        /// Private class for enumerating. See C# documentation on "IEnumerator Interface"
        /// </summary>
        private class ASN1Enumerator : IEnumerator
        {
            /// <summary>
            /// Holds the element's own children list rather than a copy, and may be null when the
            /// element was never given children, in which case MoveNext returns false at once.
            /// </summary>
            private List<ASN1> list;
            private int position = -1;

            public ASN1Enumerator(List<ASN1> children)
            {
                this.list = children;
            }
            public bool MoveNext()
            {
                if (list == null)
                    return false;

                position++;
                return (position < list.Count);
            }
            public void Reset()
            {
                position = -1;
            }
            public object Current
            {
                get
                {
                    // Reading Current before the first MoveNext or after the end gives the shared
                    // null instance instead of throwing.
                    if (list != null && position >= 0 && position < list.Count)
                        return list[position];
                    else
                        return (nullInstance);
                }
            }
        }

        /// <summary>
        /// Universal tag numbers as carried in the low five bits of the tag byte; 31 (Extended) is
        /// not a type but the signal that the tag number continues in the following bytes.
        /// </summary>
        public const uint Reserved0 = 0;
        public const uint Boolean = 1;
        public const uint Integer = 2;
        public const uint BitString = 3;
        public const uint OctetString = 4;
        public const uint Null = 5;
        public const uint ObjectIdentifier = 6;
        public const uint ObjecDescriptor = 7;
        public const uint ExternInstanceOf = 8;
        public const uint Real = 9;
        public const uint Enumerated = 10;
        public const uint EmbeddedPdv = 11;
        public const uint Utf8String = 12;
        public const uint RelativeOid = 13;
        public const uint Reserved14 = 14;
        public const uint Reserved15 = 15;
        public const uint Sequence = 16;
        public const uint Set = 17;
        public const uint NumericString = 18;
        public const uint PrintableString = 19;
        public const uint TeletexString = 20;
        public const uint VideotexString = 21;
        public const uint Ia5String = 22;
        public const uint UtcTime = 23;
        public const uint GeneralizedTime = 24;
        public const uint GraphicString = 25;
        public const uint VisibleString = 26;
        public const uint GeneralString = 27;
        public const uint UniversalString = 28;
        public const uint CharacterString = 29;
        public const uint BmpString = 30;
        public const uint Extended = 31;

        /// <summary>
        /// Set only by Parse: emptied on success, and on failure holds the caught exception's
        /// message, which survives the Clear that follows because Clear leaves this field alone.
        /// </summary>
        string lastErrorMessage = String.Empty;

        ClassType classType = ClassType.Universal;		// ASN.1 Class Type
        bool constructedType = false;					// True if the value is constructed from other ASN.1 values
        uint tagType;									// ASN.1 Tag
        bool indefiniteLength = false;					// True if the value has an indefinite length
        /// <summary>
        /// For a root this is the private copy made by Parse; each descendant refers to the same
        /// array, so all the index fields below are absolute offsets into it.
        /// </summary>
        byte[] encodedData = null;						// Encoded data (encoded data but may contain child elements)	
        int encodedDataLength = 0;						// Length of the data
        int valueDataLength = 0;						// Data length of the value
        /// <summary>
        /// Offset of this element's first tag byte: zero for a root, and for a child the position
        /// at which ParseNextChild found it.
        /// </summary>
        int encodedIndex = 0;							// Where the data begins
        int valueIndex = 0;								// Where the value data begins after the length encoding bytes
        ASN1 parent = null;							    // The parent object (if any)
        List<ASN1> children = null;					    // Child objects (if any)
        /// <summary>
        /// True only for the static sentinel made by the private constructor; the public members
        /// check it first and return a default.
        /// </summary>
        bool isNullInstance = false;					// Is this a NULL instance

        public ASN1()
        {
        }

        /// <summary>
        /// Resets a root to the empty state and returns true; for the null instance or a child it
        /// changes nothing and returns false, since a child's offsets point into its parent's
        /// buffer.
        /// </summary>
        public bool Clear()
        {
            if (isNullInstance)
                return false;

            if (parent != null)
                return false;

            classType = ClassType.Universal;
            constructedType = false;
            tagType = 0;
            indefiniteLength = false;
            encodedData = null;
            encodedDataLength = 0;
            valueDataLength = 0;
            encodedIndex = 0;
            valueIndex = 0;
            parent = null;
            if (children != null)
            {
                children.Clear();
                children = null;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the first element in asn1Data and all nested elements decode; on any
        /// failure it records the message, clears the object and returns false, so callers read
        /// LastErrorMessage rather than catching. Bytes after the end of the first element are
        /// ignored: EncodedSize reports that element's length, not the array's.
        /// </summary>
        public bool Parse(byte[] asn1Data)
        {
            try
            {
                if (isNullInstance)
                    return false;

                // Children keep offsets into their parent's buffer, so only a root may take new
                // data; this throw lands in the catch below and yields false.
                if (parent != null)
                    throw (new Exception("A child ASN1 object cannot be used to parse new ASN1 data."));

                // Wipes any tree left by an earlier call before the new buffer is read.
                Clear();

                // Copy the data
                encodedData = new byte[asn1Data.Length];
                // The copy means later changes to the caller's array do not reach this tree; a
                // null argument throws here and is reported through the catch like any decode
                // error.
                Buffer.BlockCopy(asn1Data, 0, encodedData, 0, asn1Data.Length);
                encodedDataLength = (int) encodedData.Length;

                int dataIndex = 0;
                int dataSize = encodedData.Length;

                // Both helpers advance dataIndex past the bytes they consume and shrink dataSize
                // to match, so afterwards dataIndex is the first content byte.
                ParseTagByte(encodedData, ref dataIndex, ref dataSize);
                ParseValueLength(encodedData, ref dataIndex, ref dataSize);

                if (!indefiniteLength)
                {
                    // Check that we have all the data
                    if (valueDataLength > dataSize)
                        throw (new Exception("A value has been truncated."));

                    // Figure out my size
                    valueIndex = dataIndex;
                    // Header bytes plus content: for 30 03 02 01 05, valueIndex is 2 and
                    // valueDataLength is 3, giving 5.
                    encodedDataLength = (valueIndex - encodedIndex) + valueDataLength;

                    // Parse any children
                    if (constructedType)
                        ParseChildren(dataIndex, valueDataLength);
                }
                else
                {
                    // Only constructed values may use the open-ended form, because their end is
                    // found by scanning child elements for the two-zero end marker.
                    if (!constructedType)
                        throw (new Exception("Values with an indefinite length must be a constructed type."));

                    valueIndex = dataIndex;
                    // Passes every remaining byte because the end is not yet known; ParseChildren
                    // stops at the end marker and fills in valueDataLength and encodedDataLength.
                    ParseChildren(dataIndex, dataSize);
                }

                lastErrorMessage = String.Empty;
                return (true);
            }
            catch (Exception e)
            {
                lastErrorMessage = e.Message;
            }
            // Drops any half-built children so a failed object reports no tree.
            Clear();
            return (false);
        }

        /// <summary>
        /// The one shared sentinel returned by lookups that find nothing; since Parse and Clear
        /// refuse it, it never gains state.
        /// </summary>
        private static ASN1 nullInstance = new ASN1(true);

        private ASN1(bool createNullInstance)
        {
            this.isNullInstance = createNullInstance;
        }

        /// <summary>
        /// Reads the identifier bytes: the top two bits give the class, bit 0x20 the constructed
        /// flag and the low five bits the tag. When those five bits are all ones, the tag number
        /// follows in base-128 bytes, each with the high bit set except the last.
        /// </summary>
        private void ParseTagByte(byte[] asn1Data, ref int dataIndex, ref int dataSize)
        {
            if (dataSize == 0)
                throw (new Exception("No tag found."));

            // Parse the tag
            classType = (ClassType)(asn1Data[dataIndex] >> 6);
            constructedType = ((asn1Data[dataIndex] & 0x20) != 0);
            tagType = (uint)(asn1Data[dataIndex] & 0x1F);
            dataIndex++;
            dataSize--;

            if (tagType == Extended)
            {
                tagType = 0;
                // Each byte adds seven bits: for 1F 81 01 the tag becomes 1 after 81, then (1 <<
                // 7) | 1 = 129 after 01, which ends the loop because its high bit is clear.
                while (dataSize > 0)
                {
                    tagType <<= 7;
                    tagType |= (uint)(asn1Data[dataIndex] & 0x7F);

                    if ((asn1Data[dataIndex] & 0x80) == 0)
                    {
                        dataIndex++;
                        dataSize--;
                        break;
                    }

                    dataIndex++;
                    dataSize--;
                }
            }
        }

        /// <summary>
        /// Reads the length bytes into valueDataLength and indefiniteLength. A first byte below
        /// 0x80 is the length itself (05 means 5); otherwise its low seven bits count the
        /// big-endian bytes that follow, and 80 alone means indefinite length.
        /// </summary>
        private void ParseValueLength(byte[] asn1Data, ref int dataIndex, ref int dataSize)
        {
            if (dataSize == 0)
                throw (new Exception("No value length found."));

            if ((asn1Data[dataIndex] & 0x80) == 0)
            {
                // Length is specified in the original encoding byte
                valueDataLength = (asn1Data[dataIndex] & 0x7F);
                indefiniteLength = false;
                dataIndex++;
                dataSize--;
            }
            else
            {
                // The length is specified in a subsequent number of bytes
                int lengthEncodingBytes = (asn1Data[dataIndex] & 0x7F);
                dataIndex++;
                dataSize--;

                if (lengthEncodingBytes == 0)
                {
                    // Inidicates indefinite length encoding
                    indefiniteLength = true;
                    return;
                }
                
                // The limit of four bytes keeps the length within 32 bits. A first byte with the
                // top bit set shifts into a negative int, which is refused below.
                if (lengthEncodingBytes > 4)
                    throw (new Exception("Value lengths encoded in more then four bytes is not supported."));

                // Keeps the loop below from reading past the bytes given to this element.
                if (lengthEncodingBytes > dataSize)
                    throw (new Exception("Value length encoding was trunctated."));

                indefiniteLength = false;
                valueDataLength = 0;

                // Big-endian accumulation: for 82 01 00 the count is 2, and the value becomes 1,
                // then (1 << 8) | 0 = 256.
                while (lengthEncodingBytes > 0)
                {
                    valueDataLength <<= 8;
                    valueDataLength |= asn1Data[dataIndex];

                    dataIndex++;
                    dataSize--;
                    lengthEncodingBytes--;
                }

                if (valueDataLength < 0)
                    throw (new Exception("Value lengths beyond 31 bits are not supported."));
            }
        }

        /// <summary>
        /// Parses one child starting at dataIndex and adds it before parsing, so a failure part way
        /// through still leaves it in the list. It advances the caller's index and size past the
        /// child, up to and including the end marker of an indefinite-length child.
        /// </summary>
        private void ParseNextChild(ref int dataIndex, ref int dataSize)
        {
            ASN1 child = new ASN1();

            this.children.Add(child);

            // The child refers to the same array as its parent, so the offsets set below are
            // positions in the root's buffer.
            child.encodedData = this.encodedData;
            child.encodedIndex = dataIndex;
            child.parent = this;

            child.ParseTagByte(this.encodedData, ref dataIndex, ref dataSize);
            child.ParseValueLength(this.encodedData, ref dataIndex, ref dataSize);

            if (!child.indefiniteLength)
            {
                // A child may not run past the content bytes left in its parent, which dataSize
                // counts here.
                if (child.valueDataLength > dataSize)
                    throw (new Exception("A value has been truncated."));

                child.valueIndex = dataIndex;
                child.encodedDataLength = (child.valueIndex - child.encodedIndex) + child.valueDataLength;

                // Recursion for nested constructed children, bounded by the child's own content
                // length.
                if (child.constructedType)
                    child.ParseChildren(dataIndex, child.valueDataLength);

                // Moves the caller to the byte just after this child, where the next sibling or
                // the end of the parent's content begins.
                dataIndex += child.valueDataLength;
                dataSize -= child.valueDataLength;
            }
            else
            {
                if (!child.constructedType)
                    throw (new Exception("Values with an indefinite length must be a constructed type."));

                child.valueIndex = dataIndex;
                // Bounded by everything left in the parent; the child's own scan stops at its end
                // marker and sets its valueDataLength.
                child.ParseChildren(dataIndex, dataSize);

                // valueDataLength excludes the two end-marker bytes, so adding 2 lands just past
                // the marker.
                dataIndex += child.valueDataLength + 2;
                dataSize -= child.valueDataLength + 2;
            }
        }

        /// <summary>
        /// Reads child elements from dataIndex until dataSize bytes are used or, for an
        /// indefinite-length element, until a 00 00 end marker; it replaces any previous list.
        /// </summary>
        private void ParseChildren(int dataIndex, int dataSize)
        {
            bool done = false;
            // Zero-length content leaves an empty but non-null list.
            this.children = new List<ASN1>();

            while (dataSize > 0)
            {
                // We check for the termination code for an indefined length
                if (encodedData[dataIndex] == 0)
                {
                    // A zero byte where a definite-length element's next child should start is
                    // rejected, since only an indefinite value ends with the marker.
                    if (!this.indefiniteLength)
                        throw (new Exception("An unexpected ending indefinite length tag was found."));

                    // Do some checking
                    dataIndex++;
                    dataSize--;
                    if (dataSize == 0)
                        throw (new Exception("A truncated ending indefinite length tag was found."));

                    if (encodedData[dataIndex] != 0)
                        throw (new Exception("An invalid ending indefinite length tag was found."));

                    // Figure out the value length
                    dataIndex++;
                    dataSize--;
                    // Worked case: for 30 80 02 01 05 00 00, valueIndex is 2 and dataIndex is 7
                    // after the marker, so valueDataLength is 7 - 2 - 2 = 3 and encodedDataLength
                    // is 7 - 0 = 7.
                    this.valueDataLength = (dataIndex - this.valueIndex) - 2;
                    this.encodedDataLength = dataIndex - this.encodedIndex;

                    done = true;
                    break;
                }

                // Add the child object
                ParseNextChild(ref dataIndex, ref dataSize);
            }

            // Running out of bytes before the marker is an error only for indefinite values; a
            // definite one simply ends when its counted bytes are used.
            if (this.indefiniteLength && !done)
                throw (new Exception("A terminating indefinite length tag is missing."));
        }

        #region Public properties and methods

        public override string ToString()
        {
            return (ToString(tagType));
        }
        /// <summary>
        /// Renders the value bytes as text using tagOverrideType in place of the stored tag, so a
        /// context-tagged element can be read as, say, an OID. Tags 18 to 29 decode as UTF-8 and
        /// tag 6 as a dotted OID; any other tag, the null instance or an empty value gives an empty
        /// string.
        /// </summary>
        public string ToString(uint tagOverrideType)
        {
            if (isNullInstance)
                return (String.Empty);

            // Check if the value is empty
            if (valueDataLength == 0)
                return (String.Empty);

            // Check the tag to see how to convert this to a string
            if ((tagOverrideType >= NumericString) && (tagOverrideType <= CharacterString))
            {
                // Return a string
                return (Encoding.UTF8.GetString(encodedData, valueIndex, valueDataLength));
            }
            else if (tagOverrideType == ObjectIdentifier)
            {
                // Return a string formatted as an OID (Example: "1.3.18.0.2.30.2")
                StringBuilder buffer = new StringBuilder();

                // Index of the next value byte to read; byte 0 holds the first two arcs and is
                // handled just below.
                int bytesLeft = 1;

                // The first byte packs the first two arcs as 40 * X + Y: 0x2A (42) falls in the
                // second range and prints "1.2".
                if (encodedData[valueIndex] < 40)
                {
                    buffer.Append("0.");
                    buffer.Append(encodedData[valueIndex].ToString());
                }
                else if (encodedData[valueIndex] < 80)
                {
                    buffer.Append("1.");
                    buffer.Append(((uint)encodedData[valueIndex] - 40).ToString());
                }
                else
                {
                    buffer.Append("2.");
                    buffer.Append(((uint)encodedData[valueIndex] - 80).ToString());
                }

                // Each pass reads one base-128 arc: after 2A, the bytes 86 48 give 6, then (6 <<
                // 7) | 0x48 = 840, so 2A 86 48 prints "1.2.840".
                while (bytesLeft < valueDataLength)
                {
                    ulong value = 0;
                    for (; (uint)bytesLeft < (uint)valueDataLength; bytesLeft++)
                    {
                        value <<= 7;
                        value |= (uint)(encodedData[valueIndex + bytesLeft] & 0x7F);

                        if ((encodedData[valueIndex + bytesLeft] & 0x80) == 0)
                        {
                            // Counts the arc's last byte before leaving, so the next pass starts
                            // at the following arc.
                            bytesLeft++;
                            break;
                        }
                    }
                    if (buffer.Length > 0)
                        buffer.Append('.');
                    buffer.Append(value.ToString());
                }

                return (buffer.ToString());
            }
            return (String.Empty);
        }

        /// <summary>
        /// Returns the text saved by the most recent Parse call on this object.
        /// </summary>
        public string LastErrorMessage
        {
            get
            {
                if (isNullInstance)
                    return (String.Empty);

                return (this.lastErrorMessage);
            }
        }
        public ClassType Class
        {
            get
            {
                if (isNullInstance)
                    return (ClassType.Universal);

                return (this.classType);
            }
        }
        public bool Constructed
        {
            get
            {
                if (isNullInstance)
                    return (false);

                return (this.constructedType);
            }
        }
        public uint Tag
        {
            get
            {
                if (isNullInstance)
                    return (0);

                return (this.tagType);
            }
        }
        public bool IndefiniteLength
        {
            get
            {
                if (isNullInstance)
                    return (false);

                return (this.indefiniteLength);
            }
        }
        /// <summary>
        /// For indefinite-length elements this is the content length without the end marker, as
        /// computed by ParseChildren.
        /// </summary>
        public int ValueSize
        {
            get
            {
                if (isNullInstance)
                    return (0);

                return (this.valueDataLength);
            }
        }
        public int EncodedSize
        {
            get
            {
                if (isNullInstance)
                    return (0);

                return (this.encodedDataLength);
            }
        }
        /// <summary>
        /// Each read returns a new array copied from the shared buffer, so callers may change it
        /// freely; null means there are no value bytes.
        /// </summary>
        public byte[] ValueData
        {
            get
            {
                if (isNullInstance || valueDataLength == 0)
                    return (null);

                byte[] data = new byte[valueDataLength];
                Buffer.BlockCopy(this.encodedData, valueIndex, data, 0, valueDataLength);

                return (data);
            }
        }
        /// <summary>
        /// Covers the tag and length bytes too and, for indefinite values, the end marker.
        /// </summary>
        public byte[] EncodedData
        {
            get
            {
                if (isNullInstance || encodedDataLength == 0)
                    return (null);

                byte[] data = new byte[this.encodedDataLength];
                Buffer.BlockCopy(this.encodedData, encodedIndex, data, 0, encodedDataLength);

                return (data);
            }
        }
        /// <summary>
        /// True only for a universal, constructed element with tag 16.
        /// </summary>
        public bool IsSequence
        {
            get
            {
                if (isNullInstance || classType != ClassType.Universal || tagType != ASN1.Sequence || !constructedType)
                    return (false);

                return (true);
            }
        }
        /// <summary>
        /// Matches on context class and tag number in either form; the two methods below add the
        /// constructed or primitive check.
        /// </summary>
        public bool IsPrivateContext(uint checkTagType)
        {
            if (isNullInstance || this.classType != ClassType.Context || this.tagType != checkTagType)
                return (false);

            return (true);
        }
        public bool IsConstructedPrivateContext(uint checkTagType)
        {
            if (isNullInstance || this.classType != ClassType.Context || this.tagType != checkTagType || !this.constructedType)
                return (false);

            return (true);
        }
        public bool IsPrimitivePrivateContext(uint checkTagType)
        {
            if (isNullInstance || this.classType != ClassType.Context || this.tagType != checkTagType || this.constructedType)
                return (false);

            return (true);
        }
        public bool IsObjectIdentifier
        {
            get
            {
                if (isNullInstance || this.classType != ClassType.Universal || this.tagType != ASN1.ObjectIdentifier || this.constructedType)
                    return (false);

                return (true);
            }
        }
        /// <summary>
        /// Tags 18 to 22 and 24 to 30 count as strings; the class and form are not checked, so an
        /// element of any class with such a tag number qualifies.
        /// </summary>
        public bool IsStringType
        {
            get
            {
                if (isNullInstance || !((tagType >= NumericString && tagType <= Ia5String) || (tagType >= GeneralizedTime && tagType <= BmpString)))
                    return (false);

                return (true);
            }
        }
        public bool IsNullInstance
        {
            get
            {
                return (this.isNullInstance);
            }
        }
        /// <summary>
        /// For a root this returns null, not the null instance, because the parent field is never
        /// set on a root.
        /// </summary>
        public ASN1 Parent
        {
            get
            {
                if (isNullInstance)
                    return (ASN1.nullInstance);

                return (this.parent);
            }
        }
        public int ChildCount
        {
            get
            {
                if (isNullInstance || children == null)
                    return (0);

                return (this.children.Count);
            }
        }
        public ASN1 FirstChild
        {
            get
            {
                if (isNullInstance || (ChildCount <= 0))
                    return nullInstance;

                return this.children[0];
            }
        }
        public ASN1 LastChild
        {
            get
            {
                if (isNullInstance || ChildCount <= 0)
                    return nullInstance;

                return this.children[ChildCount - 1];
            }
        }
        public ASN1 this[int index]
        {
            get
            {
                if (isNullInstance || children == null || index >= this.children.Count || index < 0)
                    return nullInstance;

                return this.children[index];
            }
        }
        public ASN1 this[string path]
        {
            get
            {
                return (FindPath(path));
            }
        }
        /// <summary>
        /// Walks a dot-separated path from this element: a plain number picks a child by position,
        /// and a number in brackets picks the first child of context class with that tag, so
        /// "1.[0]" takes the second child, then its first child tagged 0. Any step that finds
        /// nothing, an empty path or element, or text that fails to convert gives the null
        /// instance.
        /// </summary>
        public ASN1 FindPath(string path)
        {
            if (this.isNullInstance)
                return (this);

            try
            {
                ASN1 instance = this;
                if (path.Length == 0)
                    return (nullInstance);

                // Split the path into elements
                string[] elements = path.Split(new char[] { '.' });
                if (elements.Length == 0)
                    return nullInstance;

                foreach (string element in elements)
                {
                    if (instance.children == null)
                        return nullInstance;

                    // Emptiness is tested before trimming, so an element of only spaces fails
                    // later when the trimmed text has no first character, which throws and is
                    // caught below.
                    if (element.Length == 0)
                        return nullInstance;

                    string trimmedElement = element.Trim();
                    uint index;
                    if (trimmedElement[0] != '[')
                    {
                        index = Convert.ToUInt32(trimmedElement);
                        if (index >= instance.children.Count)
                            return nullInstance;

                        // Get the child value
                        instance = instance.children[(int)index];
                    }
                    else
                    {
                        if (trimmedElement[trimmedElement.Length - 1] != ']')
                            return nullInstance;

                        // "[]" holds no number and so matches nothing.
                        if (trimmedElement.Length == 2)
                            return (ASN1.nullInstance);

                        index = Convert.ToUInt32(trimmedElement.Substring(1, trimmedElement.Length - 2));

                        int i;
                        // Linear scan in which the first matching child wins when several share
                        // the tag.
                        for (i = 0; i < instance.children.Count; i++)
                        {
                            if (instance.children[i].IsPrivateContext(index))
                            {
                                break;
                            }
                        }
                        if (i == instance.children.Count)
                            return (ASN1.nullInstance);
                        instance = instance.children[i];
                    }
                }
                return (instance);
            }
            catch
            {
            }

            return (nullInstance);
        }

        /// <summary>
        /// Searches this element and its descendants depth first, parents before children, and
        /// returns the first whose OID text exactly equals oid, such as "1.2.840", or the null
        /// instance when none does.
        /// </summary>
        public ASN1 FindObjectIdentifier(string oid)
        {
            if (this.isNullInstance)
                return (this);

            if (this.IsObjectIdentifier)
            {
                if (this.ToString() == oid)
                    return (this);
            }
            if (this.ChildCount > 0)
            {
                foreach (ASN1 child in this.children)
                {
                    ASN1 returnObject = child.FindObjectIdentifier(oid);
                    if (!returnObject.isNullInstance)
                        return (returnObject);
                }
            }
            return (ASN1.nullInstance);
        }

        /// <summary>
        /// Walks direct children only, through the shared list, which may be null.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new ASN1Enumerator(this.children);
        }

        #endregion
    }
}
