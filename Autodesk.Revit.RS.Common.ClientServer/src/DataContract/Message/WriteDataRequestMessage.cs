/*
 * Carries a write request for one model data resource: its access token, resource id, write
 * action, file name, content length, scoping id and a body stream. serialize writes the message as
 * one JSON object followed by a newline, with the body stream left out. deserialize first checks
 * the reader's whole stream against a JSON schema loaded from an embedded resource, then rewinds
 * and reads the same bytes back into this instance. The check goes through one lazily created,
 * shared SchemaValidation that caches the parsed schema. Both read steps seek to the start, so
 * deserialize needs a seekable stream that holds only the JSON.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.ServiceModel;

using Autodesk.Dorvanex;
using Autodesk.Dorvanex.Diagnostics;

using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using Autodesk.Revit.RS.Common.ClientServer.Helper.ModelStorage;

using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
    [MessageContract(WrapperName = "WriteDataRequestMessage", WrapperNamespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message", IsWrapped = true)]
    public class WriteDataRequestMessage : ModelSessionTokenRequestMessage, ISerializableData
    {
        /// <summary>
        /// Created on first access and then reused by every instance, so once the schema parses it
        /// is not parsed again.
        /// </summary>
        internal static SchemaValidation SchemaValidation
        {
            get
            {
                if (_s_schemaValidation == null)
                {
                    _s_schemaValidation = new SchemaValidation();
                }
                return _s_schemaValidation;
            }
        }

        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public ModelDataAccessToken DataAccessToken
        {
            get;
            set;
        }

        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public ModelDataResourceId ResourceIdToWrite
        {
            get;
            set;
        }

        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public ModelDataResourceWriteAction ResourceWriteAction
        {
            get;
            set;
        }

        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public string ModelDataResourceFileName
        {
            get;
            set;
        }

        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public long ContentLength
        {
            get;
            set;
        }

        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public string ScopingId
        {
            get;
            set;
        }

        [MessageBodyMember(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message", Order = 0)]
        public Stream Stream
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("WriteDataRequestMessage({0}, ResourceId={1}, Action={2})", base.ToString(), ResourceIdToWrite == null ? string.Empty : ResourceIdToWrite.ToString(), ResourceWriteAction.ToString());
        }

        /// <summary>
        /// Per-instance logger, used only for the invalid-JSON error in deserialize.
        /// </summary>
        private readonly ILog Log = ApplicationServices.Context.GetLogger();
        private static SchemaValidation _s_schemaValidation = null;

        /// <summary>
        /// Written after the JSON header; validation later reads the whole stream as text, and a
        /// trailing newline after the object still parses.
        /// </summary>
        static string Separator = "\n";

        /// <summary>
        /// Throws ArgumentNullException if writer or its stream is null, and writes straight to
        /// writer.BaseStream rather than through the writer's own methods.
        /// </summary>
        public void serialize(BinaryWriter writer)
        {
            if (writer == null || writer.BaseStream == null)
            {
                throw new ArgumentNullException(@"writer");
            }

            {
                // The body stream is detached while serializing so the JSON header carries no
                // stream content; the finally block puts it back.
                Stream _Stream = this.Stream;
                this.Stream = null;

                try
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        // Uses the runtime type, so members added by a subclass are written too.
                        new DataContractJsonSerializer(this.GetType()).WriteObject(memStream, this);

                        // Append a new line to the Json message
                        StreamWriter jsonNewLine = new StreamWriter(memStream);
                        // The StreamWriter is flushed but not disposed, because disposing it would
                        // close memStream before the copy. It writes the separator as UTF-8 with
                        // no byte-order mark.
                        jsonNewLine.Write(WriteDataRequestMessage.Separator);
                        jsonNewLine.Flush();

                        // Writing leaves the position at the end, so it is rewound to copy from
                        // the first JSON byte.
                        memStream.Seek(0, SeekOrigin.Begin);
                        memStream.CopyTo(writer.BaseStream);
                    }
                }
                finally
                {
                    // Restored even when serialization or the copy throws.
                    this.Stream = _Stream;
                }
            }
        }

        /// <summary>
        /// Validates, rewinds, deserializes a new message from the same bytes and copies its values
        /// into this instance. A schema failure is logged and thrown as FormatException before any
        /// property of this instance changes.
        /// </summary>
        public void deserialize(BinaryReader reader)
        {
            // Just validate JSON, throw up exception if not
            /*** Verification: Request JSON object(Header) ***/
            JSchema writeDataRequestMessage_Schema = SchemaValidation.GetWriteDataRequestMessageSchema();
            if (!SchemaValidation.ValidateWriteDataRequestMessageStream(reader.BaseStream, writeDataRequestMessage_Schema))
            {
                LogItem li = ApplicationServices.Context.GetLogItem();
                li.Error("Invalid JSON");
                Log.Error(li);
                throw new FormatException(@"Invalid JSON");
            }

            // Return reader to the beginning
            reader.BaseStream.Seek(0, SeekOrigin.Begin);

            if (reader == null || reader.BaseStream == null)
            {
                throw new ArgumentNullException(@"reader");
            }
            if (reader.BaseStream.CanSeek && reader.BaseStream.Position >= reader.BaseStream.Length)
            {
                throw new ArgumentException(@"reader");
            }

            // Deserialize the Json header
            WriteDataRequestMessage msg = new DataContractJsonSerializer(typeof(WriteDataRequestMessage)).ReadObject(reader.BaseStream) as WriteDataRequestMessage;

            // ReadObject returns object, and a result that is not a WriteDataRequestMessage
            // becomes a FormatException.
            if (msg == null)
            {
                throw new FormatException();
            }

            CopyFrom(msg);
        }

        /// <summary>
        /// Overwrites every header property plus SessionToken and Stream with whatever the JSON
        /// held, null included.
        /// </summary>
        private void CopyFrom(WriteDataRequestMessage msg)
        {
            this.ContentLength = msg.ContentLength;
            this.DataAccessToken = msg.DataAccessToken;
            this.ModelDataResourceFileName = msg.ModelDataResourceFileName;
            this.ResourceIdToWrite = msg.ResourceIdToWrite;
            this.ResourceWriteAction = msg.ResourceWriteAction;
            this.ScopingId = msg.ScopingId;
            this.SessionToken = msg.SessionToken;
            this.Stream = msg.Stream;
        }
    }

    /// <summary>
    /// Loads a JSON schema from a resource embedded in this assembly, caches the parsed schema, and
    /// checks a stream's text against it. Failures are logged through its own child context and
    /// reported as null or false rather than thrown.
    /// </summary>
    internal class SchemaValidation
    {
        /// <summary>
        /// A child of the application context supplies the logger and the log items.
        /// </summary>
        internal SchemaValidation()
        {
            _context = ApplicationServices.Context.CreateChildContext();
            Log = _context.GetLogger();
        }

        /*** Parse Schema ***/
        internal JSchema ParseSchema(string name)
        {
            // Get embedded resource text
            string jsonSchema = GetJsonSchemaResourceText(name);

            // Parse schema from text
            JSchema schema = null;
            try
            {
                // Any exception while parsing is logged and turned into a null schema.
                schema = JSchema.Parse(jsonSchema);
            }
            catch (Exception exp)
            {
                LogItem li = _context.GetLogItem();
                li.Error(exp);
                Log.Error(li);

                return null;
            }

            return schema;
        }

        /// <summary>
        /// A null result is not cached, so a schema that failed to load is looked up and parsed
        /// again on the next call.
        /// </summary>
        internal JSchema GetWriteDataRequestMessageSchema()
        {
            if (_WriteDataRequestMessageSchema != null)
            {
                return _WriteDataRequestMessageSchema;
            }

            // Parse schema and save
            _WriteDataRequestMessageSchema = ParseSchema(@"Autodesk.C4R.Model.Common.WriteDataRequestMessage_Schema.json");

            return _WriteDataRequestMessageSchema;
        }

        /// <summary>
        /// Rewinds the stream, so it must be seekable. Returns false for a null schema or for text
        /// that does not parse as a JSON object, and otherwise returns the schema's verdict.
        /// </summary>
        internal bool ValidateWriteDataRequestMessageStream(Stream stream, JSchema schema)
        {
            // Return the stream to the beginning
            stream.Seek(0, SeekOrigin.Begin);

            // Make sure schema is valid
            if (schema == null)
            {
                LogItem li = _context.GetLogItem();
                li.Error("Null Schema");
                Log.Error(li);

                return false;
            }

            // Parse Json
            JObject jsonObj = ParseJson(stream);

            if (jsonObj == null)
            {
                LogItem li = _context.GetLogItem();
                li.Error("Cannot parse JSON.");
                Log.Error(li);
                return false;
            }

            // Validate Json
            return jsonObj.IsValid(schema);
        }

        /// <summary>
        /// Looks the resource up by its full manifest name in the executing assembly; a missing
        /// resource is logged and yields null.
        /// </summary>
        private string GetJsonSchemaResourceText(string name)
        {
            // Get embedded resource
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Stream stream = assembly.GetManifestResourceStream(name);

            if (stream == null)
            {
                LogItem li = _context.GetLogItem();
                li.Error("Schema resource stream not found");
                Log.Error(li);

                return null;
            }
            // Disposing the reader also disposes the resource stream.
            using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Reads the whole stream from its start as text. The reader is not disposed, so the
        /// caller's stream stays open for the rewind and deserialization that follow.
        /// </summary>
        private JObject ParseJson(Stream stream)
        {
            // Parse data steam to JSON object
            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                var srText = new StreamReader(stream).ReadToEnd();
                return JObject.Parse(srText);
            }
            catch (Exception ex)
            {
                LogItem li = _context.GetLogItem();
                li.Error(ex);
                Log.Error(li);
                return null;
            }
        }

        readonly ILog Log;
        /// <summary>
        /// Null until the first successful parse.
        /// </summary>
        private JSchema _WriteDataRequestMessageSchema;
        private IExecutionContext _context;
    }
}
