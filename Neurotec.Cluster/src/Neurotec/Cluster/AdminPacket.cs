/*
 * Builds administrative request packets for a cluster through the native NCluster library. Each
 * public static factory passes a private purpose value to one of several private constructors,
 * which are grouped by argument shape. The constructor obtains a native handle and calls the
 * native function that matches the purpose. It throws when the handle is zero or, in most
 * constructors, when that call reports a status other than OK. Template and record data are pinned
 * or copied to unmanaged memory only for the duration of the native call and are released in
 * finally blocks. The handle stays in MyData until DestroyPacket or Dispose finalizes it and
 * zeroes the field, so a second release returns OK without a native call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Neurotec;

namespace Neurotec.Cluster
{
    /// <summary>
    /// Represents a packet for administrative purposes of the cluster
    /// </summary>
    [Obsolete]
    public class AdminPacket : IDisposable
    {
        #region class fields

        /// <summary>
        /// Native admin handle owned by this packet. It is assigned only in a constructor and
        /// handed back to the library by DestroyPacket, which then sets it to IntPtr.Zero. Being
        /// internal, it is readable by other types in this assembly.
        /// </summary>
        internal IntPtr MyData;

        #endregion

        #region enums

        /// <summary>
        /// Selects which native request a constructor builds. Each constructor accepts only the
        /// purposes in its own switch or check and throws ArgumentException for any other value.
        /// For example, NodeStop passed to the single-argument constructor falls into its default
        /// case.
        /// </summary>
        private enum AdminPacketPurpose
        {
            ServerStart,
            ServerKill,
            DatabaseUpdate,
            NodesInfoRequest,
            ResultsInfoRequest,
            TasksCompleteInfoRequest,
            TasksShortInfoRequest,
            UpdateDatabaseIDs,
            Flush,
            NodeStop,
            NodeKill,
            TemplateInsert,
            TemplateInsertResultsRequest,
            TemplateDelete,
            TemplateDeleteResultsRequest,
            ServerInfo
        }

        #endregion

        #region Native methods

        /// <summary>
        /// Every constructor treats a returned IntPtr.Zero as failure and throws before making any
        /// other native call.
        /// </summary>
        [DllImport("NCluster")]
        private static extern IntPtr initialize_admin_handle();

        /// <summary>
        /// Called only from DestroyPacket, and only when MyData is non-zero.
        /// </summary>
        [DllImport("NCluster")]
        private static extern ClusterStatusCode finalize_admin_handle(IntPtr hnd);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_cluster_start(IntPtr hnd);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_node_stop(IntPtr hnd, int nodeId);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_server_kill(IntPtr hnd);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_node_kill(IntPtr hnd, int nodeId);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_database_update(IntPtr hnd);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_nodes_info_req(IntPtr hnd);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_results_info_req(IntPtr hnd);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_tasks_complete_info_req(IntPtr hnd);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_tasks_short_info_req(IntPtr hnd);

        /// <summary>
        /// Takes a single pointer to an array of per-id pointers, which the UpdateDatabaseIDs
        /// constructor builds from pinned UTF-8 byte arrays.
        /// </summary>
        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_change_db_records(IntPtr hnd, int count, IntPtr idStrings);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_database_flush(IntPtr hnd);

        /// <summary>
        /// ids, idsLength, templateSizes and templates are parallel arrays read for count entries.
        /// The ids are marshalled as an array of ANSI C strings, and templates holds the addresses
        /// of pinned byte arrays.
        /// </summary>
        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_insert_db_records(IntPtr hnd, int count, [MarshalAs(UnmanagedType.LPArray)] int[] idsLength, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] ids, [MarshalAs(UnmanagedType.LPArray)] int[] templateSizes, IntPtr[] templates);

        /// <summary>
        /// For each record, values_type, values_size and values hold the address of a pinned array
        /// of values_count entries. key_index is passed through unchanged.
        /// </summary>
        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_db_insert2(IntPtr hnd, uint count, int key_index, UIntPtr values_count, IntPtr[] values_type, IntPtr[] values_size, IntPtr[] values);

        /// <summary>
        /// Same layout as cluster_admin_insert_db_records, plus a parallel array with one template
        /// type per template.
        /// </summary>
        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_insert_standard_template_db_records(IntPtr hnd, int count, [MarshalAs(UnmanagedType.LPArray)] int[] idsLength, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] ids, [MarshalAs(UnmanagedType.LPArray)] int[] templateSizes, IntPtr[] templates, ClusterStandardTemplateType[] templateTypes);

        /// <summary>
        /// Takes the same parallel ids and idsLength arrays as the insert call, without any
        /// template arrays.
        /// </summary>
        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_delete_db_records(IntPtr hnd, int count, [MarshalAs(UnmanagedType.LPArray)] int[] idsLength, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] ids);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_server_info_req(IntPtr hnd);

        /// <summary>
        /// The two result requests take a task id and share the (purpose, id) constructor with the
        /// node stop and kill calls.
        /// </summary>
        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_db_insert_result_request(IntPtr hnd, int taskId);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_admin_db_delete_result_request(IntPtr hnd, int taskId);

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the requests that need nothing but a handle. The switch maps each purpose to its
        /// native function, and any purpose not listed, such as TemplateInsert, throws
        /// ArgumentException.
        /// </summary>
        private AdminPacket(AdminPacketPurpose purpose)
        {
            MyData = initialize_admin_handle();
            if (MyData == IntPtr.Zero)
                throw new Exception("Failed to initialize handle");

            ClusterStatusCode status;

            switch (purpose)
            {
                case AdminPacketPurpose.DatabaseUpdate:
                    status = cluster_admin_database_update(MyData);
                    break;
                case AdminPacketPurpose.NodesInfoRequest:
                    status = cluster_admin_nodes_info_req(MyData);
                    break;
                case AdminPacketPurpose.ResultsInfoRequest:
                    status = cluster_admin_results_info_req(MyData);
                    break;
                case AdminPacketPurpose.ServerKill:
                    status = cluster_admin_server_kill(MyData);
                    break;
                case AdminPacketPurpose.ServerStart:
                    status = cluster_admin_cluster_start(MyData);
                    break;
                case AdminPacketPurpose.TasksCompleteInfoRequest:
                    status = cluster_admin_tasks_complete_info_req(MyData);
                    break;
                case AdminPacketPurpose.TasksShortInfoRequest:
                    status = cluster_admin_tasks_short_info_req(MyData);
                    break;
                case AdminPacketPurpose.Flush:
                    status = cluster_admin_database_flush(MyData);
                    break;
                case AdminPacketPurpose.ServerInfo:
                    status = cluster_admin_server_info_req(MyData);
                    break;
                default:
                    throw new ArgumentException("Invalid function selected");
            }
            // A non-OK status throws a plain Exception whose message is "Cluster error: " followed
            // by the status enum member name.
            if (status != ClusterStatusCode.OK)
                throw new Exception(string.Format("Cluster error: {0}", status));
        }

        /// <summary>
        /// Builds the requests that carry a single integer: a node id for NodeStop and NodeKill, or
        /// a task id for the insert and delete result requests. The value reaches native code
        /// without any range check here.
        /// </summary>
        private AdminPacket(AdminPacketPurpose purpose, int id)
        {
            MyData = initialize_admin_handle();
            if (MyData == IntPtr.Zero)
                throw new Exception("Failed to initialize handle");

            ClusterStatusCode status;

            switch (purpose)
            {
                case AdminPacketPurpose.NodeStop:
                    status = cluster_admin_node_stop(MyData, id);
                    break;
                case AdminPacketPurpose.NodeKill:
                    status = cluster_admin_node_kill(MyData, id);
                    break;
                case AdminPacketPurpose.TemplateInsertResultsRequest:
                    status = cluster_admin_db_insert_result_request(MyData, id);
                    break;
                case AdminPacketPurpose.TemplateDeleteResultsRequest:
                    status = cluster_admin_db_delete_result_request(MyData, id);
                    break;
                default:
                    throw new ArgumentException("Invalid function selected");
            }
            if (status != ClusterStatusCode.OK)
                throw new Exception(string.Format("Cluster error: {0}", status));
        }

        /// <summary>
        /// Builds an insert from raw standard templates. ids and templates are checked for null,
        /// while templateTypes is forwarded as given. Entries are matched by index across ids,
        /// templates and templateTypes.
        /// </summary>
        private AdminPacket(AdminPacketPurpose purpose, string[] ids, byte[][] templates, ClusterStandardTemplateType[] templateTypes)
        {
            if (purpose != AdminPacketPurpose.TemplateInsert) throw new ArgumentException("Invalid function selected. This function is used only for insert.");
            if (ids == null) throw new ArgumentNullException("ids");
            if (templates == null) throw new ArgumentNullException("templates");


            MyData = initialize_admin_handle();
            if (MyData == IntPtr.Zero) throw new Exception("Failed to initialize handle");

            GCHandle[] ptrTemplates = null;
            try
            {
                // idsLength holds each id's character count, so "ab12" gives 4. templateSizes
                // holds each template's byte count.
                int[] idsLength = new int[ids.Length];
                for (int i = 0; i < ids.Length; i++) idsLength[i] = ids[i].Length;
                int[] templateSizes = new int[templates.Length];
                for (int i = 0; i < templates.Length; i++) templateSizes[i] = templates[i].Length;

                // Each template is pinned so the garbage collector cannot move it while native
                // code reads the address stored in templateReferences.
                ptrTemplates = new GCHandle[templates.Length];
                IntPtr[] templateReferences = new IntPtr[templates.Length];
                for (int i = 0; i < templates.Length; i++)
                {
                    ptrTemplates[i] = GCHandle.Alloc(templates[i], GCHandleType.Pinned);
                    templateReferences[i] = ptrTemplates[i].AddrOfPinnedObject();
                }

                // ids.Length is passed as the record count, so templates and templateTypes are
                // read only for their first ids.Length entries.
                if (cluster_admin_insert_standard_template_db_records(MyData, ids.Length, idsLength, ids, templateSizes, templateReferences, templateTypes) != ClusterStatusCode.OK)
                    throw new Exception("Failed to create packet.");
            }
            finally
            {
                // Frees only the handles that were allocated. If GCHandle.Alloc throws at index 2,
                // entries 2 and later are default handles whose IsAllocated is false. The pins end
                // once the call returns, so the template addresses are valid only during the call.
                if (ptrTemplates != null)
                {
                    for (int i = 0; i < ptrTemplates.Length; i++)
                    {
                        if (ptrTemplates[i].IsAllocated)
                            ptrTemplates[i].Free();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a generic insert of records, each an array of values, with keyIndex forwarded as
        /// given. byte[] values are pinned and sent as type 2 with their length. Any other value is
        /// sent as type 1: as an ANSI copy of its ToString() with the character count as its size,
        /// or, for null, as a zero pointer with size zero.
        /// </summary>
        private AdminPacket(AdminPacketPurpose purpose, int keyIndex, object[][] values)
        {
            if (purpose != AdminPacketPurpose.TemplateInsert) throw new ArgumentException("Invalid function selected");
            if (values == null) throw new ArgumentNullException("values");
            MyData = initialize_admin_handle();
            if (MyData == IntPtr.Zero) throw new Exception("Failed to initialize handle");

            // pinnedHandles collects every pin, meaning the byte[] values and the three per-record
            // arrays. unpinnedObjects collects every unmanaged string copy. Together they let the
            // finally block release everything created, however far the loop got before an
            // exception.
            List<GCHandle> pinnedHandles = new List<GCHandle>();
            List<IntPtr> unpinnedObjects = new List<IntPtr>();
            try
            {
                int recordCount = values.Length;
                int valueCount = 0;

                // Each array gets one entry per record: the address of that record's pinned size,
                // type or value-pointer array, filled in at the end of each loop pass.
                IntPtr[] valueArrays = new IntPtr[recordCount];
                IntPtr[] typeArrays = new IntPtr[recordCount];
                IntPtr[] sizeArrays = new IntPtr[recordCount];

                for (int r = 0; r < recordCount; r++)
                {
                    object[] recordValues = values[r];
                    int recordValueCount = recordValues.Length;
                    // The first record fixes valueCount, and every later record must match it.
                    // Records of lengths 3, 3, 2 throw ArgumentException at the third record.
                    if (r == 0) valueCount = recordValueCount;
                    else if (recordValueCount != valueCount)
                        throw new ArgumentException("values lengths must be same");

                    IntPtr[] valuePointers = new IntPtr[recordValueCount];
                    UIntPtr[] ptrSizes = new UIntPtr[recordValueCount];
                    int[] types = new int[recordValueCount];

                    // Example: the record {"A7", new byte[5], null} yields types {1, 2, 1}, sizes
                    // {2, 5, 0} and pointers {ANSI copy, pinned array address, zero}.
                    for (int a = 0; a < recordValueCount; a++)
                    {
                        if (recordValues[a] is byte[])
                        {
                            GCHandle handle = GCHandle.Alloc(recordValues[a], GCHandleType.Pinned);
                            valuePointers[a] = handle.AddrOfPinnedObject();
                            types[a] = 2;
                            // The size is the array's byte count, widened through ulong to fit
                            // UIntPtr.
                            ptrSizes[a] = (UIntPtr)(ulong)((byte[])recordValues[a]).Length;
                            pinnedHandles.Add(handle);
                        }
                        else
                        {
                            IntPtr item = IntPtr.Zero;
                            ptrSizes[a] = UIntPtr.Zero;
                            types[a] = 1;

                            if (recordValues[a] != null)
                            {
                                string itemStr = recordValues[a].ToString();
                                // StringToHGlobalAnsi copies the text into unmanaged memory. The
                                // garbage collector does not move that memory, so it needs no pin,
                                // but it must be released with FreeHGlobal in the finally block.
                                item = Marshal.StringToHGlobalAnsi(itemStr);
                                unpinnedObjects.Add(item);
                                // The size is the character count of the ToString result. The
                                // integer 42 becomes "42" with size 2.
                                ptrSizes[a] = (UIntPtr)(ulong)itemStr.Length;
                            }
                            valuePointers[a] = item;
                        }
                    }

                    // The per-record size, type and pointer arrays are pinned so their addresses
                    // in sizeArrays, typeArrays and valueArrays stay valid during the native call.
                    GCHandle handleTemp;
                    handleTemp = GCHandle.Alloc(ptrSizes, GCHandleType.Pinned);
                    sizeArrays[r] = handleTemp.AddrOfPinnedObject();
                    pinnedHandles.Add(handleTemp);

                    handleTemp = GCHandle.Alloc(types, GCHandleType.Pinned);
                    typeArrays[r] = handleTemp.AddrOfPinnedObject();
                    pinnedHandles.Add(handleTemp);

                    handleTemp = GCHandle.Alloc(valuePointers, GCHandleType.Pinned);
                    valueArrays[r] = handleTemp.AddrOfPinnedObject();
                    pinnedHandles.Add(handleTemp);
                }

                // valueCount stays 0 when values is empty, so zero records with zero values are sent.
                if (cluster_admin_db_insert2(MyData, (uint)recordCount, keyIndex, (UIntPtr)(ulong)valueCount, typeArrays, sizeArrays, valueArrays) != ClusterStatusCode.OK)
                    throw new Exception("Failed to create packet");
            }
            finally
            {
                // Unmanaged string copies are freed first, then every pinned handle. Both lists
                // hold only what was created before any exception.
                foreach (IntPtr p in unpinnedObjects) Marshal.FreeHGlobal(p);

                foreach (GCHandle handle in pinnedHandles)
                {
                    if (handle.IsAllocated)
                        handle.Free();
                }
            }
        }

        /// <summary>
        /// Handles both an insert of ready templates and a delete by ids. For TemplateDelete the
        /// templates argument is ignored, and the break inside the if leaves the switch.
        /// CreatePacket_DeleteTemplates passes null for templates.
        /// </summary>
        private AdminPacket(AdminPacketPurpose purpose, string[] ids, byte[][] templates)
        {
            switch (purpose)
            {
                case AdminPacketPurpose.TemplateInsert:
                case AdminPacketPurpose.TemplateDelete:
                    {
                        if (ids == null) throw new ArgumentNullException("ids");

                        if (purpose == AdminPacketPurpose.TemplateDelete)
                        {
                            MyData = initialize_admin_handle();
                            if (MyData == IntPtr.Zero)
                                throw new Exception("Failed to initialize handle");

                            int[] idsLength = new int[ids.Length];
                            for (int i = 0; i < ids.Length; i++) idsLength[i] = ids[i].Length;

                            if (cluster_admin_delete_db_records(MyData, ids.Length, idsLength, ids) != ClusterStatusCode.OK)
                                throw new Exception("Failed to create packet.");
                            break;
                        }

                        if (templates == null) throw new ArgumentNullException("templates");
                        // templates may be longer than ids but not shorter. With 3 ids and 4
                        // templates, all 4 are sized and pinned, but only 3 are sent as the count.
                        if (templates.Length < ids.Length) throw new ArgumentException("templates must have at least as many entries as ids", "templates");

                        MyData = initialize_admin_handle();
                        if (MyData == IntPtr.Zero) throw new Exception("Failed to initialize handle");

                        GCHandle[] ptrTemplates = null;
                        try
                        {
                            int[] idsLength = new int[ids.Length];
                            for (int i = 0; i < ids.Length; i++) idsLength[i] = ids[i].Length;
                            int[] templateSizes = new int[templates.Length];
                            for (int i = 0; i < templates.Length; i++) templateSizes[i] = templates[i].Length;

                            ptrTemplates = new GCHandle[templates.Length];
                            IntPtr[] templateReferences = new IntPtr[templates.Length];
                            for (int i = 0; i < templates.Length; i++)
                            {
                                ptrTemplates[i] = GCHandle.Alloc(templates[i], GCHandleType.Pinned);
                                templateReferences[i] = ptrTemplates[i].AddrOfPinnedObject();
                            }

                            // The count passed is ids.Length, so ids and templates are paired by
                            // index.
                            if (cluster_admin_insert_db_records(MyData, ids.Length, idsLength, ids, templateSizes, templateReferences) != ClusterStatusCode.OK)
                                throw new Exception("Failed to create packet.");
                        }
                        finally
                        {
                            // Same release rule as the standard-template insert: only allocated
                            // pins are freed, after the native call has returned.
                            if (ptrTemplates != null)
                            {
                                for (int i = 0; i < ptrTemplates.Length; i++)
                                {
                                    if (ptrTemplates[i].IsAllocated)
                                        ptrTemplates[i].Free();
                                }
                            }
                        }
                        break;
                    }
                default:
                    throw new ArgumentException("Invalid function selected");
            }

        }

        /// <summary>
        /// Sends a list of ids as UTF-8 bytes. Each id is encoded and pinned, and the array of
        /// their addresses is pinned as well, so native code receives one pointer to ids.Length
        /// pointers plus the count.
        /// </summary>
        private AdminPacket(AdminPacketPurpose purpose, string[] ids)
        {
            if (purpose != AdminPacketPurpose.UpdateDatabaseIDs)
                throw new ArgumentException("Invalid function selected");

            MyData = initialize_admin_handle();
            if (MyData == IntPtr.Zero)
                throw new Exception("Failed to initialize handle");

            IntPtr[] refs = new IntPtr[ids.Length];
            GCHandle[] handles = new GCHandle[ids.Length];
            byte[][] bytes = new byte[ids.Length][];
            for (int i = 0; i < ids.Length; i++)
            {
                bytes[i] = Encoding.UTF8.GetBytes(ids[i]);
                handles[i] = GCHandle.Alloc(bytes[i], GCHandleType.Pinned);
                refs[i] = handles[i].AddrOfPinnedObject();
            }

            // refs is pinned only after every entry has been filled. It and every per-id pin are
            // freed once the native call returns.
            GCHandle refsHandle = GCHandle.Alloc(refs, GCHandleType.Pinned);
            try
            {
                cluster_admin_change_db_records(MyData, ids.Length, refsHandle.AddrOfPinnedObject());
            }
            finally
            {
                refsHandle.Free();
                for (int i = 0; i < ids.Length; i++)
                    handles[i].Free();
            }
        }

        #endregion

        #region Class methods

        /// <summary>
        /// Creates AdminPacket for database flush, i.e. removes all templates from database.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_DatabaseFlush()
        {
            // Each factory only picks the purpose and the constructor overload. All validation and
            // native work happen in the constructor, which throws rather than returning a packet
            // that was not built.
            return new AdminPacket(AdminPacketPurpose.Flush);
        }

        /// <summary>
        /// Creates AdminPacket for insertion.
        /// </summary>
        /// <param name="ids">string array of template ids</param>
        /// <param name="templates">byte array array of templates</param>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_InsertTemplates(string[] ids, byte[][] templates)
        {
            // Resolves to the (purpose, ids, templates) constructor, which requires non-null ids
            // and templates and at least as many templates as ids.
            return new AdminPacket(AdminPacketPurpose.TemplateInsert, ids, templates);
        }

        /// <summary>
        /// Creates AdminPacket for insertion from raw standard templates.
        /// </summary>
        /// <param name="ids">string array of template ids</param>
        /// <param name="templates">byte array array of templates</param>
        /// <param name="templateTypes">an array of template types that correspond to supplied templates</param>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_InsertTemplates(string[] ids, byte[][] templates, ClusterStandardTemplateType[] templateTypes)
        {
            // templateTypes is forwarded to native code alongside templates and is matched with
            // them by index.
            return new AdminPacket(AdminPacketPurpose.TemplateInsert, ids, templates, templateTypes);
        }

        /// <summary>
        /// Creates AdminPacket for insertion.
        /// </summary>
        /// <param name="keyIndex">index of the key value within each record</param>
        /// <param name="values">array of records, each an array of values of the same length</param>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_InsertTemplates(int keyIndex, object[][] values)
        {
            // Every record must have the same number of values. The constructor encodes byte
            // arrays, other objects and nulls differently.
            return new AdminPacket(AdminPacketPurpose.TemplateInsert, keyIndex, values);
        }

        /// <summary>
        /// Creates AdminPacket for removal.
        /// </summary>
        /// <param name="ids">string array of template ids</param>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_DeleteTemplates(string[] ids)
        {
            // templates is null here and is ignored by the delete branch of the constructor.
            return new AdminPacket(AdminPacketPurpose.TemplateDelete, ids, null);
        }

        /// <summary>
        /// Creates AdminPacket_DatabaseUpdate.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_DatabaseUpdate()
        {
            return new AdminPacket(AdminPacketPurpose.DatabaseUpdate);
        }

        /// <summary>
        /// Creates AdminPacket_NodesInfoRequest.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_NodesInfoRequest()
        {
            return new AdminPacket(AdminPacketPurpose.NodesInfoRequest);
        }

        /// <summary>
        /// Creates AdminPacket_ServerInfoRequest.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_ServerInfoRequest()
        {
            return new AdminPacket(AdminPacketPurpose.ServerInfo);
        }

        /// <summary>
        /// Creates AdminPacket_ResultsInfoRequest.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_ResultsInfoRequest()
        {
            return new AdminPacket(AdminPacketPurpose.ResultsInfoRequest);
        }

        /// <summary>
        /// Creates AdminPacket_ServerKill.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_ServerKill()
        {
            return new AdminPacket(AdminPacketPurpose.ServerKill);
        }

        /// <summary>
        /// Creates AdminPacket_ServerStart.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_ServerStart()
        {
            return new AdminPacket(AdminPacketPurpose.ServerStart);
        }

        /// <summary>
        /// Creates AdminPacket_TasksInfoRequest.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_TasksInfoRequest()
        {
            // This factory maps to the complete tasks info request, not the short one, which has
            // its own factory.
            return new AdminPacket(AdminPacketPurpose.TasksCompleteInfoRequest);
        }

        /// <summary>
        /// Creates AdminPacket_TasksShortInfoRequest.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_TasksShortInfoRequest()
        {
            return new AdminPacket(AdminPacketPurpose.TasksShortInfoRequest);
        }

        /// <summary>
        /// Creates AdminPacket_NodeStop.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_NodeStop(int nodeId)
        {
            // nodeId goes unchanged to the native stop call through the (purpose, id) constructor.
            return new AdminPacket(AdminPacketPurpose.NodeStop, nodeId);
        }

        /// <summary>
        /// Creates AdminPacket_NodeKill.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_NodeKill(int nodeId)
        {
            return new AdminPacket(AdminPacketPurpose.NodeKill, nodeId);
        }

        /// <summary>
        /// Creates AdminPacket_UpdateDatabaseIDs.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_UpdateDatabaseIDs(string[] ids)
        {
            // Each id is sent as its UTF-8 bytes through a pinned array of pointers.
            return new AdminPacket(AdminPacketPurpose.UpdateDatabaseIDs, ids);
        }

        /// <summary>
        /// Creates AdminPacket_InsertResultsRequest.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_InsertRequest(int taskId)
        {
            // taskId goes unchanged to the native insert result request through the (purpose, id)
            // constructor.
            return new AdminPacket(AdminPacketPurpose.TemplateInsertResultsRequest, taskId);
        }

        /// <summary>
        /// Creates AdminPacket_DeleteResultsRequest.
        /// </summary>
        [Obsolete("Use REST API instead")]
        public static AdminPacket CreatePacket_DeleteRequest(int taskId)
        {
            return new AdminPacket(AdminPacketPurpose.TemplateDeleteResultsRequest, taskId);
        }

        /// <summary>
        /// Releases memory allocated for this AdminPacket.
        /// </summary>
        [Obsolete]
        public ClusterStatusCode DestroyPacket()
        {
            try
            {
                // A zero handle returns OK without a native call. The finally block clears MyData
                // whether finalize returns or throws, so any later call also returns OK.
                return MyData != IntPtr.Zero ? finalize_admin_handle(MyData) : ClusterStatusCode.OK;
            }
            finally
            {
                MyData = IntPtr.Zero;
            }
        }

        #endregion

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            // Dispose discards the status that DestroyPacket returns; callers that need that
            // status can call DestroyPacket directly.
            DestroyPacket();
        }

        #endregion
    }
}
