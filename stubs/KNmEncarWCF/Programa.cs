// Stand-in for the application server: not the real server, only a plain host for the
// IKNmEncarWCF contract that lets KNmEncar run on this machine.
// Usage: mono KNmEncarWCF.exe <port> <idle seconds> [provider name ...]
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KNmEncarBD.ServiceReference;

namespace KNmEncarWCF
{
    /// <summary>
    /// The host, with what each session of ServicioKNmEncar reads from it.
    /// </summary>
    public class ServidorKNmEncar : ServiceHost
    {
        public int SegundosInactividad { get; private set; }
        public string[] Proveedores { get; private set; }

        /// <summary>
        /// Opens the service at net.tcp://localhost:{pPuerto}/IKNmEncarWCF, the address that
        /// ServiceWrapper builds. Main and the tests both call it.
        /// </summary>
        public static ServidorKNmEncar Abrir(int pPuerto, int pSegundosInactividad, string[] pProveedores)
        {
            // Under Mono each open session holds a pool thread; with too few threads ready, calls
            // wait seconds for the pool to grow.
            ThreadPool.SetMinThreads(100, 100);

            var lServidor = new ServidorKNmEncar { SegundosInactividad = pSegundosInactividad, Proveedores = pProveedores };

            // Mono's ServiceHost takes only 10 sessions at a time unless told otherwise.
            lServidor.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 1000, MaxConcurrentCalls = 1000 });
            lServidor.AddServiceEndpoint(typeof(IKNmEncarWCF), new NetTcpBinding(SecurityMode.None),
                string.Format("net.tcp://localhost:{0}/{1}", pPuerto, typeof(IKNmEncarWCF).Name));
            lServidor.Open();
            return lServidor;
        }

        ServidorKNmEncar() : base(typeof(ServicioKNmEncar))
        {
        }

        static void Main(string[] args)
        {
            var lServidor = Abrir(int.Parse(args[0]), int.Parse(args[1]), args.Skip(2).ToArray());

            Console.WriteLine("KNmEncarWCF escuchando en {0}", lServidor.Description.Endpoints[0].Address);

            // Runs until killed; closing the host with clients connected can crash Mono.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
