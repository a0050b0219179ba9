using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Abre el canal WCF hacia el servidor de aplicaciones Kactus, en el servidor y puerto dados.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            var direccion = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", servidor, puerto, typeof(T).Name));
            var fabrica = new ChannelFactory<T>(ServiceWrapper.Enlace(), direccion);
            // This must run before CreateChannel, which opens the factory and freezes the
            // contract's behaviors.
            ServiceWrapper.TiposConocidos(fabrica.Endpoint.Contract);
            Channel = fabrica.CreateChannel();
        }
    }

    // Lo que cliente y servidor comparten: el enlace y el tipo conocido object[] del contrato.
    public static class ServiceWrapper
    {
        public static NetTcpBinding Enlace()
        {
            // Client and server both call this, so security mode and size limit always match;
            // int.MaxValue lets large record sets through.
            return new NetTcpBinding(SecurityMode.Transport) { MaxReceivedMessageSize = int.MaxValue };
        }

        // Mono no aplica [ServiceKnownType] en operaciones síncronas: cada operación recibe un serializador con object[].
        public static void TiposConocidos(ContractDescription contrato)
        {
            foreach (var operacion in contrato.Operations)
            {
                // Removing the stock behavior first leaves one serializer behavior per operation.
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorConObjetos(operacion));
            }
        }

        private class SerializadorConObjetos : DataContractSerializerOperationBehavior
        {
            public SerializadorConObjetos(OperationDescription operacion) : base(operacion) { }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                // The incoming list is copied, and object[] is added to it, so nested object[]
                // values deserialize.
                return new DataContractSerializer(type, name, ns, new List<Type>(knownTypes) { typeof(object[]) });
            }
        }
    }
}
