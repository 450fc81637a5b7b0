/*
 * Reads a .NET configuration file as XML and, for the first endpoint under
 * system.serviceModel/client whose contract attribute matches a given name (ignoring case), builds
 * a WSHttpBinding and an EndpointAddress and exposes them through two properties. Both
 * constructors run the lookup at once. One of them derives the config path from the calling
 * assembly. If the serviceModel or client section is missing, or no endpoint matches, both
 * properties stay null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Xml.Linq;
using System.Text;
using System.IO;

namespace ConnectorSATCore.BusinessLayer
{

    class CLS_SupportServiceModel
    {
        public EndpointAddress EndpointAddress_
        {
            get;
            set;
        }
        public WSHttpBinding WSHttpBinding_
        {
            get;
            set;
        }

        public CLS_SupportServiceModel(string contract_name)
        {
            // The config path is the caller's assembly path plus ".config", so "C:\app\Lib.dll"
            // becomes "C:\app\Lib.dll.config".
            string assembly_filename_config = Assembly.GetCallingAssembly().Location + ".config";
            FindServiceModel(contract_name, assembly_filename_config);
        }

        public CLS_SupportServiceModel(string contract_name, string assembly_filename_config)
        {
            FindServiceModel(contract_name, assembly_filename_config);
        }

        void FindServiceModel(string contract_name, string assembly_filename_config)
        {
            // Reset first, so a lookup that finds nothing leaves both properties null.
            EndpointAddress_ = null;
            WSHttpBinding_ = null;

            // A missing file throws, while missing sections below only return quietly;
            // XElement.Parse also throws on malformed XML.
            if (!File.Exists(assembly_filename_config))
                throw new FileNotFoundException("No se encontró el archivo [" + assembly_filename_config + "].");

            string content_file = File.ReadAllText(assembly_filename_config, Encoding.UTF8);
            XElement myXml = XElement.Parse(content_file);
            XElement serviceModel = myXml.Element("system.serviceModel");
            if (serviceModel == null)
                return;
            XElement client_node = serviceModel.Element("client");
            if (client_node == null)
                return;

            List<XNode> all_client_nodes = client_node.Nodes().ToList();
            if (all_client_nodes.Count > 0)
            {
                foreach(XElement node in all_client_nodes.OfType<XElement>())
                {
                    try
                    {
                        // A node without a contract attribute throws here, and the empty catch
                        // skips it. A matching node whose address is not a valid absolute URI also
                        // lands in that catch after WSHttpBinding_ is set, and the loop moves on
                        // to later nodes.
                        XAttribute attContract = node.Attribute("contract");
                        string attValue = attContract.Value;
                        if (attValue.Equals(contract_name, StringComparison.OrdinalIgnoreCase))
                        {
                            WSHttpBinding_ = SetBinding(GetAttributeValue(node, "bindingConfiguration"));
                            EndpointAddress_ = SetEndpoint(GetAttributeValue(node, "address"));
                            // The first match wins; later endpoints with the same contract are
                            // ignored.
                            break;
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Returns "" both when the attribute is absent (the null access is caught) and when its
        /// value is whitespace.
        /// </summary>
        string GetAttributeValue(XElement node, string attribute_name)
        {
            try
            {
                XAttribute att = node.Attribute(attribute_name);
                return string.IsNullOrWhiteSpace(att.Value) ? "" : att.Value;
            }
            catch { return ""; }
        }

        /// <summary>
        /// Only the name comes from bindingConfiguration. Security is fixed to transport with
        /// username message credentials, whatever that named binding declares.
        /// </summary>
        WSHttpBinding SetBinding(string binding_name)
        {
            WSHttpBinding NewWSHttpBinding = new WSHttpBinding();
            if (!string.IsNullOrEmpty(binding_name))
                NewWSHttpBinding.Name = binding_name;
            NewWSHttpBinding.Security.Mode = SecurityMode.TransportWithMessageCredential;
            NewWSHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            NewWSHttpBinding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
            return NewWSHttpBinding;
        }

        /// <summary>
        /// new Uri throws on "" or on a relative address; FindServiceModel's catch absorbs that.
        /// </summary>
        EndpointAddress SetEndpoint(string adress)
        {
            Uri url = new Uri(adress);
            EndpointAddress NewEndpoint = new EndpointAddress(url);

            return NewEndpoint;
        }
    }
}
