#version 120
// One slice of the volume, coloured by the transfer function.
uniform sampler3D volume;
uniform sampler1D transfer;

void main()
{
    gl_FragColor = texture1D(transfer, texture3D(volume, gl_TexCoord[0].xyz).a);
}
