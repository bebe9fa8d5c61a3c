/*
 * Carries the outcome of one file manager command: the command type plus whichever payload fits
 * it, such as a drive list, a device environment, directory items, an operation result or
 * operation info. Construction sets only the command, and the handler fills in the fields that
 * apply.
 */
using System.Collections;
using RALROVO.SoftPLC.DataAccess.Server;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    /// <summary>
    /// Po každom prijatom information vzdialeným zariadenim sa vrati tento objekt, ktory oznamuje
    /// o vykonani operacie s File Manager-om. Podla komandu je mozne ziskat nazad prisluchajuce udaje.
    /// </summary>
    public class FileManagerCommandResult
    {
        private FileManagerCommandType m_command;
        private string[] m_logical_drives;
        private DeviceEnvironment m_device_environment;
        private ArrayList m_file_items;
        /// <summary>
        /// A struct, so it is never null, even when no operation result has been assigned.
        /// </summary>
        private FileOperationResult m_file_operation_result;
        private FileOperationInfo m_file_operation_info;

        public FileManagerCommandType Command
        {
            get { return m_command; }
            set { m_command = value; }
        }

        public string[] LogicalDrives
        {
            get { return m_logical_drives; }
            set { m_logical_drives = value; }
        }

        public DeviceEnvironment DeviceEnvironment
        {
            get { return m_device_environment; }
            set { m_device_environment = value; }
        }

        public ArrayList FileItems
        {
            get { return m_file_items; }
            set { m_file_items = value; }
        }

        public FileOperationResult FileOperationResult
        {
            get { return m_file_operation_result; }
            set { m_file_operation_result = value; }
        }

        public FileOperationInfo FileOperation
        {
            get { return m_file_operation_info; }
            set { m_file_operation_info = value; }
        }

        /// <summary>
        /// Drives and items are explicitly set to null, so a caller can test them to see whether
        /// they were filled in.
        /// </summary>
        public FileManagerCommandResult(FileManagerCommandType command)
        {
            m_command = command;
            m_logical_drives = null;
            m_file_items = null;
        }
    }
}
