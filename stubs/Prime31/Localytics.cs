// Stand-in for the Prime31 Localytics analytics plug-in: each call prints one line; nothing goes over the network.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
    public static class Localytics
    {
        /// <summary>
        /// The app key is ignored and nothing is sent; the real plug-in sets up Localytics with it.
        /// </summary>
        public static void init(string appKey)
        {
            Console.WriteLine("analytics: init");
        }

        public static void setCustomerId(string customerId)
        {
            Console.WriteLine("analytics: customer " + customerId);
        }

        public static void startSession()
        {
            Console.WriteLine("analytics: session started");
        }

        public static void tagScreen(string screen)
        {
            Console.WriteLine("analytics: screen " + screen);
        }

        public static void tagEventWithAttributes(string eventName, Dictionary<string, string> attributes)
        {
            string pairs = string.Join(", ", attributes.Select(kv => kv.Key + "=" + kv.Value));
            Console.WriteLine("analytics: " + eventName + " {" + pairs + "}");
        }
    }
}
