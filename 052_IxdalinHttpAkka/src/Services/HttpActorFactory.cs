/*
 * Creates HTTP actors by name as children of the given actor context. HttpActor receives the
 * client factory and the HTTP service, and HttpSequenceActor receives this factory itself. Any
 * other name yields Nobody.Instance instead of throwing.
 */
using System;
using System.Net.Http;
using Akka.Actor;
using Ixdalin.Http.Akka.Actors;
using Ixdalin.Http.Akka.Services.Contract;

namespace Ixdalin.Http.Akka.Services;

internal class HttpActorFactory : IHttpActorFactory
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IHttpService _httpService;

    public HttpActorFactory(IHttpClientFactory httpClientFactory, IHttpService httpService)
    {
        ArgumentNullException.ThrowIfNull(httpClientFactory, nameof(httpClientFactory));
        ArgumentNullException.ThrowIfNull(httpService, nameof(httpService));
        
        _httpClientFactory = httpClientFactory;
        _httpService = httpService;
    }
    
    public IActorRef CreateActor(string actorName, IUntypedActorContext context)
    {
        // Names are matched exactly and case-sensitively, so "httpActor" returns Nobody.
        return actorName switch
        {
            "HttpActor" => context.ActorOf(HttpActor.CreateProps(_httpClientFactory, _httpService)),
            "HttpSequenceActor" => context.ActorOf(HttpSequenceActor.CreateProps(this)),
            _ => Nobody.Instance
        };
    }
}
