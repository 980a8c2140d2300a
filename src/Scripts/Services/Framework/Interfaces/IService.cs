namespace QuameVio.Frameworks {
	/// <summary>
	/// Marks a service that a BaseServiceLoader can hold (IFacebookService, IPurchaseService, IEventService ...).
	/// The services share no members: each one is asked for by its own interface.
	/// </summary>
	public interface IService {
	}
}
