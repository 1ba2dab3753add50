// Stands in for Photon PUN's PunRPC attribute, which marks the methods an RPC may call.
using System;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
