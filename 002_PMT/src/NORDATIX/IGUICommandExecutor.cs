/*
 * Keeps a record of each executed command and lets it be copied and serialized.
 * CommandHistoryEntry holds the display name, reply text, error flag, command type and a payload
 * object. DeepCopy snapshots that payload: a V2 command payload goes into a CommandReplayDataV2,
 * and any other payload is copied through IGeneralValidator. CommandReplayDataV2 saves its source,
 * name and args through ISerializable. It hands args to PolymorphicObjectArraySerializer when
 * default serialization cannot take them. On load it tries to rebind its return handler by
 * searching the main window's executors for a matching name.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

using NORDATIX.Properties;

using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    [Serializable]
    internal class CommandHistoryEntry : ICmdDataObject
    {
        public string DispName { get; set; }
        public string PmcReply { get; set; }
        public bool HasError { get; set; }
        public COMMANDTYPE CmdType { get; set; }
        public object CmdDataObject { get; set; }

        /// <summary>
        /// Builds a new entry on every read. The scalar fields are copied directly, and only the
        /// payload is duplicated by its type.
        /// </summary>
        public CommandHistoryEntry DeepCopy
        {
            get
            {
                var copy = new CommandHistoryEntry
                {
                    DispName = DispName,
                    PmcReply = PmcReply,
                    HasError = HasError,
                    CmdType = CmdType
                };

                if (CmdDataObject is IGUICommandDataV2 dataV2)
                {
                    copy.CmdDataObject = new CommandReplayDataV2(dataV2);
                }
                else
                {
                    // A payload that is neither IGUICommandDataV2 nor IGeneralValidator makes this
                    // cast throw InvalidCastException.
                    copy.CmdDataObject = ((IGeneralValidator)CmdDataObject).SerializedCopy();
                }

                return copy;
            }
        }



    }

    [Serializable]
    internal readonly struct CommandReplayDataV2 : IGUICommandDataV2, ISerializable
    {
        private readonly COMMANDSOURCE _source;
        private readonly object[] _args;
        private readonly string _name;
        /// <summary>
        /// Delegates are not serialized. After a round trip, only the rebinding search in the
        /// deserialization constructor can fill this field again.
        /// </summary>
        [NonSerialized]
        private readonly Func<PMCRTN, object[], CommandHistoryDisplayEntry> procReturn;

        public CommandReplayDataV2(IGUICommandDataV2 data)
        {
            _source = data.cmdSource;
            _args = data.cmdArgs.ToArray(); // safe copy to avoid aliasing
            _name = data.cmdName;
            procReturn = data.ProcessReturn;
        }

        public COMMANDSOURCE cmdSource => _source;
        public object[] cmdArgs => _args;
        public string cmdName => _name;

        /// <summary>
        /// Returns null rather than throwing when no delegate is bound, for example after
        /// deserialization found no executor with this name.
        /// </summary>
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
            => procReturn?.Invoke(rtnCode, args);

        private CommandReplayDataV2(SerializationInfo info, StreamingContext context)
        {
            _source = GetValueWithFallback<COMMANDSOURCE>(info, nameof(cmdSource));
            _name = GetValueWithFallback<string>(info, nameof(cmdName));

            // GetObjectData writes this key only when it used the custom path. Otherwise the
            // lookup comes back null, and the args are read from the plain object[] entry, or
            // become an empty array if that entry is missing too.
            byte[] serializedArgs = GetValueWithFallback<byte[]>(info, "cmdArgsSerialized");

            _args = serializedArgs is null ? GetValueWithFallback<object[]>(info, nameof(cmdArgs)) ?? Array.Empty<object>() : PolymorphicObjectArraySerializer.Deserialize(serializedArgs);

            procReturn = null; // lost on deserialization

            //try to re-bind since delegates are not serialized


            if (System.Windows.Application.Current.MainWindow is MainWindow main)
            {
                // Checks MainWindow's non-public instance fields that hold IGUICommandExecutorV2
                // instances. The first executor whose cmdName equals this snapshot's name supplies
                // ProcessReturn; if none matches, procReturn stays null.
                var fields = typeof(MainWindow).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                foreach (var field in fields)
                {
                    if (typeof(IGUICommandExecutorV2).IsAssignableFrom(field.FieldType))
                    {
                        if (field.GetValue(main) is IGUICommandExecutorV2 executor)
                        {
                            if (executor.cmdName == cmdName)
                            {
                                procReturn = executor.ProcessReturn;

                                //bind stops when found
                                return;
                            }
                        }

                    }
                }
            }


        }

        /// <summary>
        /// The nameof keys written here are the ones the deserialization constructor reads. Args go
        /// under exactly one of two keys, which is how that constructor tells which form was
        /// written.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(cmdSource), cmdSource);
            info.AddValue(nameof(cmdName), cmdName);

            // Use custom serializer if args are complex or polymorphic
            if (RequiresCustomSerialization(cmdArgs))
            {
                var serializedArgs = PolymorphicObjectArraySerializer.Serialize(cmdArgs);
                info.AddValue("cmdArgsSerialized", serializedArgs);
            }
            else
            {
                // Safe to use default serialization for primitives
                info.AddValue(nameof(cmdArgs), cmdArgs);
            }
        }

        /// <summary>
        /// Returns true as soon as one non-null argument is neither primitive-like nor marked
        /// serializable. A null array, an empty one or one holding only nulls returns false.
        /// </summary>
        private static bool RequiresCustomSerialization(object[] args)
        {
            if (args is null) return false;

            foreach (var arg in args)
            {
                if (arg is null) continue;

                var type = arg.GetType();

                // Primitive types or simple types are safe
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
                    continue;

                // Serializable types can use default serialization
                if (type.IsSerializable)
                    continue;

                // Any non-serializable or unknown complex type needs custom handling
                return true;
            }

            return false; // all values are safe to serialize normally
        }

        /// <summary>
        /// First reads the entry by its exact name. If that throws SerializationException, it takes
        /// the first entry whose type is exactly T and whose name contains the logical name,
        /// ignoring case, or else returns default(T). For example, looking up cmdArgs as object[]
        /// skips a cmdArgsSerialized entry, because that entry's type is byte[].
        /// </summary>
        private static T GetValueWithFallback<T>(SerializationInfo info, string logicalName)
        {
            T value;
            try
            {
                value = (T)info.GetValue(logicalName, typeof(T));
                return value;
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                // fallback: look for a property that contains the logical name AND has the expected type
                var entryEnumerator = info.GetEnumerator();
                while (entryEnumerator.MoveNext())
                {
                    var entry = entryEnumerator.Current;
                    if (entry.ObjectType == typeof(T))
                    {
                        // match more flexibly: ignore compiler suffix
                        if (entry.Name.Equals(logicalName, StringComparison.OrdinalIgnoreCase) ||
                            entry.Name.IndexOf(logicalName, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            return (T)entry.Value;
                        }
                    }
                }

                return default;
            }
        }
    }

    /// <summary>
    /// Immutable result row: name, reply text and error flag are set once in the constructor.
    /// </summary>
    public class CommandHistoryDisplayEntry
    {
        public CommandHistoryDisplayEntry(string name, string reply, bool err)
        {
            DisplayName = name;
            PmcReply = reply;
            HasError = err;

        }

        public string DisplayName { get; }
        public string PmcReply { get; }
        public bool HasError { get; }

    }


}
