namespace FullInspector {
    /// <summary>
    /// Functionality to further detail which properties and methods the inspector considers.
    /// </summary>
    /// <para>
    /// In order to detail what takes place during the property detection stage in the
    /// inspector, an <see cref="T:FullInspector.IInspectedMemberFilter"/> can be used.
    /// </para>
    /// <para>
    /// The inspector has a couple modifiers that guide what takes place in this stage:
    /// </para>
    /// - Force the inspector to ignore it - <see cref="T:FullInspector.InspectorHideInInspectorAttribute"/>
    /// - Force the inspector to show it - <see cref="T:FullInspector.ShowInInspectorAttribute"/>
    /// - Fine-grain the inspector to change types - <see cref="T:FullInspector.fiAbstractCodeGenElementAttribute"/>
    /// <para>
    /// An <see cref="T:FullInspector.IInspectedMemberFilter"/> is entirely part of the data model - meaning it will
    /// affect all behaviors that use FullInspector. Examples of adding custom functionality are
    /// below:
    /// </para>
    /// - <see cref="T:FullInspector.TypeMapperInspectedMemberModifier"/>
    /// <example>
    /// <code>
    /// [Serializable]
    /// public class CarConsistencyModifier : IInspectedMemberFilter {
    ///     public bool IsInterested(InspectedProperty property) {
    ///         if (property.MemberInfo.DeclaringType == typeof(RaceCar) &amp;&amp;
    ///             property.MemberInfo.ReturnType == typeof(Car)) {
    ///             return false;
    ///         }
    ///
    ///         return true;
    ///     }
    /// }
    /// </code>
    ///
    /// <para>
    /// The <see cref="M:FullInspector.CarConsistencyModifier.IsInterested(FullInspector.InspectedProperty)"/> method will cause
    /// the inspector to completely ignore methods or fields which:
    /// </para>
    ///
    /// - are declared on RaceCar
    /// - are of type Car
    ///
    /// <para>
    /// An <b>extremely</b> important thing to note here is that the <see cref="T:FullInspector.InspectedProperty"/>
    /// gives us access to the inspected property as <see cref="T:System.Reflection.MemberInfo"/>. This means we
    /// can check both properties and methods, and from the target type of the filter we can
    /// determine where the data came from without resorting to any sort of searching.
    /// </para>
    ///
    /// Adding an <see cref="T:FullInspector.IInspectedMemberFilter"/> is simple:
    ///
    /// <code>
    /// Car car = new Car();
    /// RaceCar raceCar = new RaceCar();
    /// RallyCar rallyCar = new RallyCar();
    ///
    /// fiSettings.AddMemberFilterForType(typeof(RaceCar), new CarConsistencyModifier());
    /// fiSettings.AddMemberFilterForType(typeof(RallyCar), new CarConsistencyModifier());
    /// </code>
    ///
    /// This will modify every type that is at or below RaceCar or RallyCar in the
    /// inheritance hierarchy.
    ///
    /// </example>
    public interface IInspectedMemberFilter {
        /// <summary>
        /// Determine whether the inspector is concerned with a specific property.
        /// </summary>
        bool IsInterested (InspectedProperty property);

        /// <summary>
        /// Determine whether the inspector is concerned with a specific method.
        /// </summary>
        bool IsInterested (InspectedMethod method);
    }
}
