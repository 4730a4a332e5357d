/*
 * Attribute that carries an integer order value for the class it marks.
 */
using System;

public class ScriptOrder : Attribute
{
    public int order;
    public ScriptOrder(int order) { this.order = order; }
}
